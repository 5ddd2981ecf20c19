/*
 * Runs the out-of-spins popup that offers a rewarded video. Initialize locks input to UGUI,
 * subscribes to the view's watch and close buttons and to three IncentiveManager events, and logs
 * the popup opening. Remove undoes those subscriptions and releases the lock. Clicking watch
 * disables the button, fills PlayVideoSignal with the out-of-spins trigger, the placement and the
 * current funnel index, and dispatches it. A fully watched video closes the popup. A closed or
 * failed video turns the watch button back on so the player can retry. Closing through the button
 * or through a close request logs the closure and reports it to the gameplay event bus.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.InAppPurchase;
using PirateKings.Input;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    public class WatchVideoPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        #region Injections

        [Inject]
        public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }

        [Inject]
        public IIncentiveManager IncentiveManager { get; set; }

        [Inject]
        public WatchVideoPopupView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public OutOfSpinsTriggerFunnelSignal OutOfSpinsTriggerFunnelSignal { get; set; }

        #endregion Injections

        #region Member Fields

        /// <summary>
        /// Handle from InputManager.LockInput in Initialize; Remove passes it back to unlock.
        /// </summary>
        private InputLockObject _inputLock;

        #endregion Member Fields

        #region IMediator Implementation

        protected override void Initialize()
        {
            LockInput();
            SubscribeToOnWatchVideoButtonClicked();
            SubscribeToOnCloseButtonCliked();
            SubscribeToVideoWatchedCompletely();
            SubscribeToRewardedVideoClosed();
            SubscribeToRewardedVideoShowFailEvent();

            // The opening is logged with the rewarded-video popup type and the out-of-spins
            // trigger, matching the close logs below.
            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.RewardedVideo, PopupTrigger.OutOfSpins);
        }

        /// <summary>
        /// External close requests take the same path as the close button, so analytics and the bus
        /// see both the same way.
        /// </summary>
        protected override void ClosePopupRequested()
        {
            CloseButtonClick();
        }

        #endregion IMediator Implementation

        #region  View Event Handling

        void CloseButtonClick()
        {
            // Reports the user-initiated close before the view goes away.
            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            // Logged with PopupClosed extra data, which is distinct from the WatchVideo extra data
            // used when a video completes.
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.RewardedVideo, AnalyticsManager.ExtraData.PopupClosed, PopupTrigger.OutOfSpins);
            CloseView(View);
        }

        private void OnWatchVideoButtonClicked()
        {
            // The button stays off until OnVideoClosed or OnRewardedVideoShowFailEvent turns it
            // back on.
            View.SetWatchButtonActiveState(false);
            // The signal properties are set before Dispatch because the parameterless dispatch
            // carries them as signal state rather than as arguments.
            PlayVideoSignal.Trigger = PirateKings.Managers.Analytics.IncentiveTrigger.OutOfSpins;
            PlayVideoSignal.Placement = RewardedVideoPlacementType.OutOfSpinsRV;
            // The funnel index is read at click time from the injected
            // OutOfSpinsTriggerFunnelSignal.
            PlayVideoSignal.OutOfSpinFunnelIndex = OutOfSpinsTriggerFunnelSignal.FunnelIndex;
            PlayVideoSignal.Dispatch();
        }

        #endregion  View Event Handling

        #region Third-Party Service Event Handling

        /// <summary>
        /// Both parameters are ignored, so any completed video closes the popup. It is logged with
        /// WatchVideo extra data and bypasses CloseButtonClick, so ReportPopupClosedClicked is not
        /// sent.
        /// </summary>
        private void OnVideoWatchedCompletely(int watchedVideosCount, SupersonicPlacement placement)
        {
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.RewardedVideo, AnalyticsManager.ExtraData.WatchVideo, PopupTrigger.OutOfSpins);
            CloseView(View);
        }

        /// <summary>
        /// The completion flag is not consulted; closing a video only makes the watch button usable
        /// again.
        /// </summary>
        private void OnVideoClosed(bool gotVideoCompletedCallback)
        {
            View.SetWatchButtonActiveState(true);
        }

        /// <summary>
        /// The error is ignored; a video that fails to show only restores the watch button.
        /// </summary>
        private void OnRewardedVideoShowFailEvent(SupersonicError obj)
        {
            View.SetWatchButtonActiveState(true);
        }

        void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Watch video Popup Lock", "Lock input during Watch video Popup", false));
        }

        void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        #endregion Third-Party Service Event Handling

        #region IMediator Implementation

        /// <summary>
        /// Mirrors Initialize: each of the five subscriptions made there is removed here, and then
        /// the input lock is released.
        /// </summary>
        protected override void Remove()
        {
            UnsubscribeToWatchVideoButtonClicked();
            UnsubscribeToOnCloseButtonCliked();
            UnsubscribeToVideoWatchedCompletely();
            UnsubscribeToRewardedVideoClosed();
            UnsubscribeToRewardedVideoShowFailEvent();
            UnlockInput();
        }

        private void SubscribeToVideoWatchedCompletely()
        {
            // Remove-then-add keeps the handler registered once even if subscription runs more
            // than once.
            IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
            IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
        }

        private void SubscribeToRewardedVideoClosed()
        {
            IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
            IncentiveManager.RewardedVideoClosed += OnVideoClosed;
        }

        private void SubscribeToOnWatchVideoButtonClicked()
        {
            View.WatchVideoButtonClicked -= OnWatchVideoButtonClicked;
            View.WatchVideoButtonClicked += OnWatchVideoButtonClicked;
        }

        private void SubscribeToOnCloseButtonCliked()
        {
            View.CloseButtonClicked -= CloseButtonClick;
            View.CloseButtonClicked += CloseButtonClick;
        }

        private void SubscribeToRewardedVideoShowFailEvent()
        {
            IncentiveManager.RewardedVideoShowFailEvent -= OnRewardedVideoShowFailEvent;
            IncentiveManager.RewardedVideoShowFailEvent += OnRewardedVideoShowFailEvent;
        }

        private void UnsubscribeToWatchVideoButtonClicked()
        {
            View.WatchVideoButtonClicked -= OnWatchVideoButtonClicked;
        }

        private void UnsubscribeToOnCloseButtonCliked()
        {
            View.CloseButtonClicked -= CloseButtonClick;
        }

        private void UnsubscribeToVideoWatchedCompletely()
        {
            IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
        }

        private void UnsubscribeToRewardedVideoClosed()
        {
            IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
        }

        private void UnsubscribeToRewardedVideoShowFailEvent()
        {
            IncentiveManager.RewardedVideoShowFailEvent -= OnRewardedVideoShowFailEvent;
        }

        #endregion IMediator Implementation
    }
}
