/*
 * Shows a popup that reveals a chest prize amount and reports claim clicks through the
 * ClaimButtonClicked event. The amount is either written at once or counted up by the ValueToTween
 * component on the same object. Start disables the claim button and hooks the tween's value
 * callback. SetWinAmount with animation therefore needs Start to have run first, since that is
 * where the tween component is fetched. EnableUiElements later makes the button clickable, and
 * Hide switches off the amount, both texts and the button together.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees the ValueToTween that Start fetches with GetComponent is present on the same
/// GameObject.
/// </summary>
[RequireComponent(typeof(ValueToTween))]
public class FreeChestPopupView : BasePopupView
{
    private const string YOU_WON_TEXT = "ActivateYouWon";
    private const int TWEEN_START_VALUE = 0;
    private const int TWEEN_END_VALUE = 1;
    private const int TWEEN_SPEED_VALUE = 1;

    [SerializeField]
    private Animator _textAnimator;

    [SerializeField]
    private TextMeshProUGUI _prizeAmount;

    [SerializeField]
    private TextMeshProUGUI _wonText;

    [SerializeField]
    private TextMeshProUGUI _buttonText;

    [SerializeField]
    private UnityEngine.UI.Button _claimButton;

    private ValueToTween _valueToTween;
    private int _rewardAmount;

    public event Action ClaimButtonClicked;


    protected override void Start()
    {
        base.Start();
        _claimButton.interactable = false;
        _valueToTween = GetComponent<ValueToTween>();
        SubscribeToOnValueChanged();
    }

    private void SubscribeToOnValueChanged()
    {
        _valueToTween.OnValueChanged += UpdateAmountText;
    }

    public void Hide()
    {
        _prizeAmount.gameObject.SetActive(false);
        _wonText.gameObject.SetActive(false);
        _buttonText.gameObject.SetActive(false);
        _claimButton.gameObject.SetActive(false);
    }

    public void ClaimButtonClickedHandler()
    {
        ClaimButtonClicked.SafeInvoke();
    }

    /// <summary>
    /// A null amount changes nothing. With animation, only the target is stored here, and the text
    /// is then written by UpdateAmountText on each tween step.
    /// </summary>
    public void SetWinAmount(int? amount, bool needToAnimate)
    {
        if (amount != null)
        {
            if (needToAnimate)
            {
                _rewardAmount = amount.Value;
                //tween animating amount
                _valueToTween.Play(TWEEN_START_VALUE, TWEEN_END_VALUE, TWEEN_SPEED_VALUE, Easing.EaseType.EaseOutQuart);
            }
            else
            {
                // Without animation the amount is written without digit grouping and clamped to at
                // least 1, so 0 or a negative amount shows as "+1".
                _prizeAmount.text = string.Format("+{0}", Mathf.Max(1, amount.Value));
            }
        }
    }

    /// <summary>
    /// The tween runs from 0 to 1, so currentPercentage scales the stored reward. For example, 0.5
    /// with a reward of 2500 gives 1250, shown as "+1,250", since N0 groups digits by the current
    /// culture. Values below 1 show as +1, so the count never reads +0.
    /// </summary>
    private void UpdateAmountText(float currentPercentage)
    {
        var value = (int)(currentPercentage * _rewardAmount);
        _prizeAmount.text = string.Format("+{0}", Mathf.Max(1, value).ToString("N0"));
    }

    public void EnableUiElements()
    {
        _claimButton.interactable = true;
    }

    public void ShowYouWonText()
    {
        _textAnimator.SetTrigger(YOU_WON_TEXT);
    }
}
