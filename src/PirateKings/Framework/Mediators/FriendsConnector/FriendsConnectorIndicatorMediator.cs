/*
 * Mediator for the friends indicator. It subscribes to the friends manager's observable
 * new-requests flag and passes every value to the view's notification badge. Indicator clicks
 * become an open-friends-connect signal tagged with the trigger "Indicator".
 */
using System;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect;
using PirateKings.Framework.Views.FriendsConnector;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;
using UniRx;

namespace PirateKings.Framework.Mediators.FriendsConnector
{
    /// <summary>
    /// Shows whether new friend requests wait and opens the friends screen when the indicator is clicked.
    /// </summary>
    public class FriendsConnectorIndicatorMediator : Mediator
    {
        private const string OPEN_TRIGGER = "Indicator";

        [Inject]
        public FriendsConnectorIndicatorView View { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public OpenFriendsConnectSignal OpenFriendsConnectSignal { get; set; }

        /// <summary>
        /// Holds the observable subscription made in OnRegister. OnRemove disposes and clears it,
        /// so new values no longer reach the view after removal.
        /// </summary>
        private IDisposable _subscription;

        public override void OnRegister()
        {
            base.OnRegister();
            View.Clicked += OnClicked;
            _subscription = FriendsManager.HasNewFriendRequests.Subscribe(OnHasNewFriendRequestsChanged);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.Clicked -= OnClicked;
            // The null check makes a second OnRemove, or one without a subscription, do nothing.
            if (_subscription != null)
            {
                _subscription.Dispose();
                _subscription = null;
            }
        }

        private void OnHasNewFriendRequestsChanged(bool hasNew)
        {
            if (hasNew)
            {
                Debugger.Log("[Maties] New friend requests are waiting");
            }
            View.SetFriendRequestNotification(hasNew);
        }

        private void OnClicked()
        {
            OpenFriendsConnectSignal.Dispatch(OPEN_TRIGGER);
        }
    }
}
