/*
 * Mediator for the maties list. On every enable it rebuilds the list from the friends manager,
 * choosing the empty or filled view state, and logs the screen open with the friend count. Removal
 * runs over the friends connector bus: the confirmation popup reports a confirmed removal, and
 * this mediator then removes the friend by SecretKey and redraws the list only while its object is
 * active.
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
    /// Fills the maties list from the friends manager, opens the invite popup and removes a friend once the
    /// removal is confirmed.
    /// </summary>
    public class MyMatiesMediator : Mediator
    {
        [Inject]
        public MyMatiesView View { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            View.OnAddNewButton += OnAddNewButton;
            JellyServiceLocator.FriendsConnectorEventBus.RemovePlayerConfirmedClicked += OnRemoveConfirmed;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.OnAddNewButton -= OnAddNewButton;
            JellyServiceLocator.FriendsConnectorEventBus.RemovePlayerConfirmedClicked -= OnRemoveConfirmed;
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            Refresh();
            // Refresh runs before the log. A FriendsCount of 0 logs "NoMaties", and any other
            // count logs "WithMaties" along with the count.
            AnalyticsManager.LogMyMatiesScreenOpen(InviteMatiesSource.MyMaties.ToString(), FriendsManager.FriendsCount == 0 ? "NoMaties" : "WithMaties", FriendsManager.FriendsCount);
        }

        private void Refresh()
        {
            var friends = new List<MyMatiesViewData>();
            foreach (var friend in FriendsManager.Friends)
            {
                friends.Add(new MyMatiesViewData(friend));
            }

            // With no friends the method returns after switching to the no-friends state and does
            // not call InitializeFriendsList.
            if (friends.Count == 0)
            {
                Debugger.Log("[Maties] You have no maties yet");
                View.SetNoFriendsState();
                return;
            }

            View.SetWithFriendsView();
            View.InitializeFriendsList(friends);
            foreach (var friend in friends)
            {
                Debugger.Log(string.Format("[Maties] Matey: {0} (island {1})", friend.SimplePlayer.Name, friend.SimplePlayer.IslandLevel));
            }
        }

        private void OnAddNewButton()
        {
            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(InviteMatiesSource.MyMaties);
        }

        private void OnRemoveConfirmed(MyMatiesViewData data)
        {
            Debugger.Log("[Maties] Removed " + data.SimplePlayer.Name + " from your maties");
            FriendsManager.RemoveFriend(data.SimplePlayer.SecretKey);
            // The confirmation can arrive while the list is hidden. In that case the list is not
            // rebuilt here, and OnEnabled rebuilds it when the screen is shown again.
            if (gameObject.activeInHierarchy)
            {
                Refresh();
            }
        }
    }
}
