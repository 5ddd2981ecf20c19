/*
 * Manages an action popup that has two views: a brag/OK view and a share-game view. SetButtons
 * opens the brag/OK view and gives input focus to either the brag button or the OK button. The two
 * SwitchToShare methods store the brag type, open the share view and start an auto-close timer.
 * Its length comes from the login variables. A share click turns the stored brag type into a
 * ShareGameEvent, dispatches it and closes the popup shortly afterwards. Close stops the
 * auto-close timer if one was started, then hides the popup.
 */
using I2.Loc;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class ButtonActionPopup : AbstractActionPopup
{
    [SerializeField]
    private GameObject _bragOkRegion;

    [SerializeField]
    private GameObject _noShareGameView;

    [SerializeField]
    private GameObject _shareGameView;

    [SerializeField]
    private GameObject _bragButton;

    [SerializeField]
    private GameObject _okButton;

    [SerializeField]
    private UnityEngine.UI.Button _shareGameButton;

    /// <summary>
    /// Set only by the SwitchToShare methods. GetShareGameEvent reads it when the share button is
    /// clicked.
    /// </summary>
    private BragManager.BragType _currentBragType;

    /// <summary>
    /// Holds the auto-close timer so Close can stop it. It stays null until a SwitchToShare method
    /// has run.
    /// </summary>
    private Coroutine _waitForDelayCoroutine;

    public void SetButtons(bool withBrag)
    {
        // Whichever button is used, the brag/OK view is shown and the share view is hidden.
        SetRegionVisibility(bragOkRegionVisibility: true, shareGameRegionVisibility: false);

        if (withBrag)
        {
            _bragButton.SetActive(true);
            JellyServiceLocator.InputManager.SetModal(_bragButton);
        }
        else
        {
            _bragButton.SetActive(false);
            JellyServiceLocator.InputManager.SetModal(_okButton);
        }
    }

    /// <summary>
    /// The attack and steal variants do the same work; the only difference is the brag type the
    /// caller passes.
    /// </summary>
    public void SwitchToShareAttackMode(BragManager.BragType bragType)
    {
        _currentBragType = bragType;
        SetRegionVisibility(bragOkRegionVisibility: false, shareGameRegionVisibility: true);
        BeginAwaitForAutoClose();
    }

    public void SwitchToShareStealMode(BragManager.BragType bragType)
    {
        _currentBragType = bragType;
        SetRegionVisibility(bragOkRegionVisibility: false, shareGameRegionVisibility: true);
        BeginAwaitForAutoClose();
    }

    /// <summary>
    /// Schedules Close after share_game_dismiss_action_popup_sec seconds, so the share view
    /// dismisses itself if the player does nothing.
    /// </summary>
    private void BeginAwaitForAutoClose()
    {
        ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
        float sec = LoginResponseContainer.LoginResponse.Variables.share_game_dismiss_action_popup_sec;
        _waitForDelayCoroutine = coroutineService.WaitFor(Close, sec);
    }

    private void SetRegionVisibility(bool bragOkRegionVisibility, bool shareGameRegionVisibility)
    {
        _noShareGameView.SetActive(bragOkRegionVisibility);
        _shareGameView.SetActive(shareGameRegionVisibility);
    }

    public void Brag()
    {
        JellySingletonHolder<ActionPopupManager, ActionPopupManager>.Instance.Brag();
    }

    public void OnShareGameButtonClick()
    {
        ShareGameSignal signal = JellyServiceLocator.GetSignal<ShareGameSignal>();
        ShareGameEvent shareGameEvent = GetShareGameEvent();

        // The button is disabled before dispatching, so a second tap during the 1.5 second wait
        // cannot dispatch the signal again.
        _shareGameButton.interactable = false;
        signal.ShareGameEvent = shareGameEvent;
        signal.Dispatch();

        // This timer is not kept in _waitForDelayCoroutine, so Close only stops the auto-close
        // timer and not this one.
        ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
        coroutineService.WaitFor(Close, 1.5f);
    }

    /// <summary>
    /// Each of the four known brag types maps to the ShareGameEvent of the same name. Any other
    /// value falls back to AttackDamage.
    /// </summary>
    private ShareGameEvent GetShareGameEvent()
    {
        switch (_currentBragType)
        {
            case BragManager.BragType.AttackDamage:
                return ShareGameEvent.AttackDamage;

            case BragManager.BragType.AttackDestroy:
                return ShareGameEvent.AttackDestroy;

            case BragManager.BragType.AttackShield:
                return ShareGameEvent.AttackShield;

            case BragManager.BragType.Steal:
                return ShareGameEvent.Steal;

            default:
                return ShareGameEvent.AttackDamage;
        }
    }

    public void Close()
    {
        if (_waitForDelayCoroutine != null)
        {
            ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
            coroutineService.StopCoroutine(_waitForDelayCoroutine);
        }

        Hide();
    }
}
