using PirateKings.Framework.DataTypes;
using System.Collections;
using MideRel;
using PirateKings.Framework.Services;
using strange.extensions.mediation.impl;
using UnityEngine;

/// <summary>
/// The "send the extra shield to a matey" tab shown with the shield win when the player's shields are full: a
/// countdown bar runs; a tap opens the send-shield popup, a background tap or the end of the countdown lets the
/// shield go. Either way the fourth-shield flow is reported finished so the wheel can go on.
/// </summary>
public class SendFourthShieldTabMediator : Mediator
{
    private const float TAB_DURATION_SECONDS = 5f;

    [Inject]
    public SendFourthShieldTabView View { get; set; }

    [Inject]
    public IPopupManager PopupManager { get; set; }

    private Coroutine _countdown;
    private bool _isOpen;
    private bool _waitingForPopup;

    public override void OnRegister()
    {
        base.OnRegister();
        View.ButtonClicked += OnButtonClicked;
        View.BackgroundClicked += OnBackgroundClicked;
        JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished += OnFlowFinished;
    }

    public override void OnRemove()
    {
        base.OnRemove();
        View.ButtonClicked -= OnButtonClicked;
        View.BackgroundClicked -= OnBackgroundClicked;
        JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished -= OnFlowFinished;
    }

    public override void OnEnabled()
    {
        base.OnEnabled();
        // Offered only when the won shield was not added (the shields are full), as the wheel waits for it; a chest's
        // or a gift's shield is in the player's state before the count shown follows it.
        if (!SaveManager.GetFourthShieldActiveUserCtrl() || JellySingletonHolder<IWheel, Wheel>.Instance.AddedShield ||
            JellyServiceLocator.CkmClient.LatestPlayerImage.Shields > GameManager.Instance.Shields)
        {
            return;
        }

        _isOpen = true;
        _waitingForPopup = false;
        View.ResetFourthShield();
        View.SetBackgroundClickHandler(true);
        JellyServiceLocator.GameplayEventBus.ReportForthShieldTabOpenStateChanged(true);
        Debugger.Log("[Shield] Your shields are full - send this shield to a matey?");
        _countdown = StartCoroutine(Countdown());
    }

    public override void OnDisabled()
    {
        base.OnDisabled();
        StopCountdown();
    }

    private IEnumerator Countdown()
    {
        var elapsed = 0f;
        while (elapsed < TAB_DURATION_SECONDS)
        {
            View.SetTimerPecentage(elapsed / TAB_DURATION_SECONDS);
            yield return null;
            elapsed += Time.deltaTime;
        }
        View.SetTimerPecentage(1f);
        _countdown = null;
        Finish(false);
    }

    private void StopCountdown()
    {
        if (_countdown != null)
        {
            StopCoroutine(_countdown);
            _countdown = null;
        }
    }

    private void OnButtonClicked()
    {
        if (!_isOpen)
        {
            return;
        }
        StopCountdown();
        View.SetBackgroundClickHandler(false);
        _waitingForPopup = true;
        PopupManager.ShowPopup(PopupNamesType.SendFourthShield);
    }

    private void OnBackgroundClicked()
    {
        if (_isOpen && !_waitingForPopup)
        {
            StopCountdown();
            Finish(false);
        }
    }

    /// <summary>Reports the end of the flow; the send-shield popup reports its own end.</summary>
    private void Finish(bool wasSent)
    {
        JellyServiceLocator.GameplayEventBus.ReportSendFourthShieldFlowFinished(wasSent);
    }

    private void OnFlowFinished(bool wasSent)
    {
        if (!_isOpen)
        {
            return;
        }
        _isOpen = false;
        _waitingForPopup = false;
        StopCountdown();
        View.SetBackgroundClickHandler(false);
        JellyServiceLocator.GameplayEventBus.ReportForthShieldTabOpenStateChanged(false);
        Debugger.Log(wasSent ? "[Shield] Shield sent to your matey" : "[Shield] The extra shield was not sent");
        WheelAnimationManager.Instance.HideWheelAnimation(WheelAnimationType.Shield);
    }
}
