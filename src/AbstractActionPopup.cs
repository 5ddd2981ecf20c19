/*
 * Base popup driven by an Animator bool. Show sets it to open; Hide clears it, waits for the
 * closing clip, then hides ActionPopupManager, raises Closed and destroys the popup.
 */
using System;
using System.Collections;
using MideRel.Extensions;
using TMPro;
using UnityEngine;

public abstract class AbstractActionPopup : MonoBehaviour
{
	private const string ANIMATOR_TRIGGER_NAME = "IsOpen";

	[SerializeField]
	private Animator _popupAnimator;
	[SerializeField]
	private TextMeshProUGUI _messageText;

	public event Action Closed;

	public void Show()
	{
		_popupAnimator.SetBool(ANIMATOR_TRIGGER_NAME, true);
	}

	public void Hide()
	{
		StartCoroutine(ClosePopupRoutine());
	}

	private IEnumerator ClosePopupRoutine()
	{
		_popupAnimator.SetBool(ANIMATOR_TRIGGER_NAME, false);

		// Waiting one frame lets the Animator enter the closing state, so the length read next is
		// that clip's.
		yield return null;

		float animationLength = _popupAnimator.GetCurrentAnimatorStateInfo(0).length;

		yield return new WaitForSeconds(animationLength);

		JellySingletonHolder<ActionPopupManager, ActionPopupManager>.Instance.Hide();
		Closed.SafeInvoke();
		Destroy(gameObject);
	}

	public void SetMainText(string msg)
	{
		_messageText.isRightToLeftText = I2.Loc.LocalizationManager.IsRight2Left;
		_messageText.text = msg;
	}
}
