/*
 * A side menu panel that shifts its Settings and Profile children left by half the target width at
 * start. A touch or the Android close-menu event closes it with a tween. The tween must first be
 * set through SetParentTweener. Input stays locked until the tween completes, and then the panel
 * deactivates. Both close paths cancel an open profile editor, hide statistics and invoke the
 * closed callback.
 */
using Assets.Scripts.GUI.Side_Menu;
using UnityEngine;
using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.Input;

public class InnerMenu : MonoBehaviour, ITouchable 
{
	#region public fields
	public GameObject Settings;
	public Profile Profile;
	public PlayerAvatar PlayerAvatar;
	public GameObject BarExtension;
	#endregion
	
	#region private fields

	private MoveTween _moveTween;
	private Action _closedCallback;

	private InputLockObject _inputLock;
	#endregion
	#region private methods

	private void Start()
	{
		// When the game manager is not initialized, none of the setup runs, including the
		// subscription to the close event.
		if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
			return;

		Settings.transform.position += Vector3.left * JellySingletonHolder<CameraResolutionManager, CameraResolutionManager>.Instance.TargetSizeDelta.x / 2.0f;
		Profile.transform.position += Vector3.left * JellySingletonHolder<CameraResolutionManager, CameraResolutionManager>.Instance.TargetSizeDelta.x / 2.0f;

		JellyServiceLocator.AndroidInput.OnCloseMenu += OnCloseEvent;

		PlayerAvatar.SetProfile(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata, false, false, true);

		// Remove bar extension
		Destroy(BarExtension);
		BarExtension = null;
	}

	private void OnDestroy()
	{
		JellyServiceLocator.AndroidInput.OnCloseMenu -= OnCloseEvent;
	}

	#endregion

	#region public methods
	public void SetParentTweener(MoveTween tweener)
	{
		_moveTween = tweener;
	}

	/// <summary>
	/// Returns false without closing when the left menu is not open, and true once a close has
	/// started.
	/// </summary>
	private bool OnCloseEvent()
	{
		if (!JellyServiceLocator.MainMenuInterface.IsLeftMenuOpen) return false;
		StartCoroutine(Close());

		return true;
	}

	public void OnTouch()
	{
		StartCoroutine(Close());
	}

	public void OnRelease()
	{

	}

	private void DisableObjects()
	{
		Settings.SetActive(false);
		Profile.gameObject.SetActive(false);

		gameObject.SetActive(false);
	}

	public void SetClosedCallback(Action closedCallback)
	{
		_closedCallback = closedCallback;
	}

	public IEnumerator Close()
	{
		if (Profile.EditorWasOpened)
		{
			Profile.CancelEditor();
		}

		// The handler is set before Play so it is in place when the tween ends, and
		// OnTweenComplete clears it so later tweens on the same tweener do not call it.
		_moveTween.OnTweenComplete = OnTweenComplete;
		_moveTween.Play(Vector3.zero, 0.5f, Easing.EaseType.CircEaseIn, 0f, true);

		_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Closing inner menu", false));

		JellySingletonHolder<StatisticsManager, StatisticsManager>.Instance.Hide();
		_closedCallback.SafeInvoke();
		// The closed callback has already run by this point, before the tween finishes; the wait
		// only delays the end of the coroutine.
		yield return new WaitForSeconds(0.3f);
	}

	private void OnTweenComplete()
	{
		_moveTween.OnTweenComplete = null;
		DisableObjects();
		JellyServiceLocator.InputManager.UnlockInput(_inputLock);
	}

	public void InstantClose()
	{
		if(Profile.EditorWasOpened)
		{
			Profile.CancelEditor();
		}
		
		JellySingletonHolder<StatisticsManager, StatisticsManager>.Instance.Hide();
		_closedCallback.SafeInvoke();
		DisableObjects();
	}
	#endregion
}
