/*
 * Runs the pirate avatar reward sequence when the incentive reward signal fires. The start handler
 * locks input to UGUI only, schedules a switch to the edit-profile page, shows a loading icon and
 * a half-black background, and hands avatar data built from the signal's server response to the
 * view's sequence manager. The loading icon is hidden when the manager reports its assets
 * retrieved. Input is unlocked when the reveal animation finishes, whatever its success flag.
 */
using System.Collections;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators
{
  public class MyPirateAvatarsMediator : Mediator
  {
    /// <summary>
    /// Holds the handle from the latest LockInput call; UnlockInput releases exactly this handle.
    /// </summary>
    private InputLockObject _inputLock;
    [Inject]
    public ILegacyInputManager InputManager { get; set; }

    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public IncentivePirateAvatarRewardSequenceSignal IncentiveRewardSequenceStartSignal { get; set; }

    [Inject]
    public MyPirateAvatarsView View { get; set; }

    public override void OnRegister()
    {
      IncentiveRewardSequenceStartSignal.AddListener(OnIncentiveRewardStartReceived);
      View.AvatarReceiveSequenceManager.AvatarRevealAnimationFinished -= OnAvatarRevealAnimationFinished;
      View.AvatarReceiveSequenceManager.AvatarRevealAnimationFinished += OnAvatarRevealAnimationFinished;
      View.AvatarReceiveSequenceManager.AvatarAssetsRetrieved -= OnPirateAvatarAssetsRetrieved;
      View.AvatarReceiveSequenceManager.AvatarAssetsRetrieved += OnPirateAvatarAssetsRetrieved;
    }

    public override void OnRemove()
    {
      IncentiveRewardSequenceStartSignal.RemoveListener(OnIncentiveRewardStartReceived);
      View.AvatarReceiveSequenceManager.AvatarRevealAnimationFinished -= OnAvatarRevealAnimationFinished;
    }

    #region EVENTS RECEIVERS

    private void OnPirateAvatarAssetsRetrieved()
    {
      LoadingIcon.Instance.Hide();
    }

    private void OnAvatarRevealAnimationFinished(bool success)
    {
      UnlockInput();
    }

    private void OnIncentiveRewardStartReceived()
    {
      LockInput();
      CoroutineService.StartCoroutine(OpenEditProfileMenuPage());
      LoadingIcon.Instance.Show();
      CoroutineService.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.HalfBlack, false));
      // SourceServerResponse is read from the signal object itself, because this listener receives
      // no arguments.
      var avatarClaimData = PirateAvatarReceiveSequenceData.FromVideoBonusClaimResponse(IncentiveRewardSequenceStartSignal.SourceServerResponse);
      View.AvatarReceiveSequenceManager.StartPirateAvatarReceivedSequence(avatarClaimData);
    }
    #endregion EVENTS RECEIVERS

    #region Util

    /// <summary>
    /// Waits the main menu's DragSlideTime in seconds before switching. It runs as its own
    /// coroutine, so the start handler carries on without waiting for it.
    /// </summary>
    private IEnumerator OpenEditProfileMenuPage()
    {
      yield return new WaitForSeconds(JellyServiceLocator.MainMenuInterface.DragSlideTime);
      JellyServiceLocator.MainMenuInterface.SwitchToEditProfile();
    }

    private void LockInput()
    {
      _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Reward pirate avatar sequence", "Lock input during Reward pirate avatar sequence", false));
    }

    private void UnlockInput()
    {
      InputManager.UnlockInput(_inputLock);
    }

    #endregion
  }
}
