/*
 * Drives a tab with a button, a loading bar that shrinks as time passes, and a background click
 * catcher, forwarding button and background clicks through events. A click disables the button
 * until ResetFourthShield enables it again and refills the bar.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.UI;

public class SendFourthShieldTabView : BasePopupView
{
    private const int FULL_LOADING_BAR_WIDTH = 135;

    [SerializeField]
    private RectTransform _loadingBar;

    [SerializeField]
    private UnityEngine.UI.Button _button;

    [SerializeField]
    private GameObject _backgroundClickHandler;

    public event Action ButtonClicked;
    public event Action BackgroundClicked;

    protected override void Awake()
    {
        base.Awake();
        var clientVariables = LoginResponseContainer.LoginResponse.Variables;
        if (!clientVariables.fourth_shield_enabled ||
            !clientVariables.gifting_enabled)
        {
            // When either login flag is off, only this component is destroyed, while its
            // GameObject and children remain.
            Destroy(this);
        }
    }

    public void SetBackgroundClickHandler(bool state)
    {
        _backgroundClickHandler.SetActive(state);
    }

    public void SetTimerPecentage(float percentage)
    {
        // The bar shrinks as percentage grows: 0.25 gives 135 - 33.75 = 101.25. Mathf.Lerp clamps
        // its factor, so values outside 0 to 1 act as 0 or 1.
        var loadingBarWidth = FULL_LOADING_BAR_WIDTH - Mathf.Lerp(0f, FULL_LOADING_BAR_WIDTH, percentage);
        _loadingBar.sizeDelta = new Vector2(loadingBarWidth, _loadingBar.sizeDelta.y);
    }

    public void ResetFourthShield()
    {
        SetButtonState(true);
        _loadingBar.sizeDelta = new Vector2(FULL_LOADING_BAR_WIDTH, _loadingBar.sizeDelta.y);
    }

    public void ButtonClickedHandler()
    {
        SetButtonState(false);
        ButtonClicked.SafeInvoke();
    }

    public void BackgroundClickedHandler()
    {
        BackgroundClicked.SafeInvoke();
    }

    public void SetButtonState(bool state)
    {
        _button.enabled = state;
    }
}
