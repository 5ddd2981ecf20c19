/*
 * Mediator for the friend requests panel. Each time the panel is enabled it shows a loading state
 * and asks the friends manager for the requests. It then turns them into view data, counts the new
 * ones for analytics and fills the list. Aye and Nay clicks arrive through the shared friends
 * connector event bus, not the view, so OnRegister subscribes the handlers and OnRemove takes them
 * off again; otherwise the bus would keep calling a removed mediator.
 */
using PirateKings.Framework.DataTypes;
using System.Collections.Generic;
using MideRel;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    /// <summary>
    /// Loads the incoming friend requests into the requests panel and answers them (Aye approves, Nay declines).
    /// </summary>
    public class MatiesRequestsMediator : Mediator
    {
        [Inject]
        public MatiesRequestsView View { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            View.InviteMoreButtonClicked += OnInviteMore;
            JellyServiceLocator.FriendsConnectorEventBus.RequestAyeButtonClicked += OnAye;
            JellyServiceLocator.FriendsConnectorEventBus.RequestNayButtonClicked += OnNay;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.InviteMoreButtonClicked -= OnInviteMore;
            JellyServiceLocator.FriendsConnectorEventBus.RequestAyeButtonClicked -= OnAye;
            JellyServiceLocator.FriendsConnectorEventBus.RequestNayButtonClicked -= OnNay;
        }

        /// <summary>
        /// Runs on every enable, so the requests are fetched again each time the panel is shown,
        /// not only the first time.
        /// </summary>
        public override void OnEnabled()
        {
            base.OnEnabled();
            View.SetLoadingState();
            FriendsManager.GetFriendRequests(OnRequestsReceived);
        }

        /// <summary>
        /// Example: three requests, one of them new, log "3 requests are waiting" and send 1 and 3
        /// to analytics. An empty collection still initializes the view with an empty list.
        /// </summary>
        private void OnRequestsReceived(ICollection<FriendRequest> requests)
        {
            var viewData = new List<MatiesRequestViewData>();
            var newCount = 0;
            foreach (var request in requests)
            {
                viewData.Add(new MatiesRequestViewData(request));
                newCount += request.IsNew ? 1 : 0;
                Debugger.Log(string.Format("[Maties] Request from {0} (island {1})", request.Friend.Name, request.Friend.IslandLevel));
            }
            Debugger.Log(string.Format("[Maties] {0} requests are waiting", viewData.Count));
            AnalyticsManager.LogMatiesRequestsCount(newCount, viewData.Count);
            View.InitializeRequestsList(viewData);
        }

        /// <summary>
        /// The state is set on the view data that the bus passes in. The list is not reloaded after
        /// an answer.
        /// </summary>
        private void OnAye(MatiesRequestViewData data)
        {
            data.CurrentState = MatiesRequestViewData.State.Confirmed;
            FriendsManager.ApproveFriendRequest(data.FriendRequest.Friend);
            Debugger.Log("[Maties] " + data.FriendRequest.Friend.Name + " is now your matey");
        }

        /// <summary>
        /// Declining passes only the friend's SecretKey, while approving passes the whole friend
        /// object.
        /// </summary>
        private void OnNay(MatiesRequestViewData data)
        {
            data.CurrentState = MatiesRequestViewData.State.Declined;
            FriendsManager.DeclineFriendRequest(data.FriendRequest.Friend.SecretKey);
            Debugger.Log("[Maties] Declined the request of " + data.FriendRequest.Friend.Name);
        }

        private void OnInviteMore()
        {
            // Logs the same MyMaties source as the add button of the maties list, so analytics
            // does not tell these two entry points apart.
            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(InviteMatiesSource.MyMaties);
        }
    }
}
