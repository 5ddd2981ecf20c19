/*
 * Pairs with the friend-code view. Registering subscribes to its events and resets it, and removal
 * unsubscribes. A search trims the code and rejects empty input or the player's own share code
 * locally. Otherwise it shows the searching state and asks the friends manager to look up the
 * code. The callback either shows a not-found message or keeps the player and shows them with
 * their island name. Sending uses the kept player, refuses one already a matey, then sends, logs
 * and clears it. Closing resets and hides the view.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    /// <summary>
    /// Finds a player by share code and sends them a friend request.
    /// </summary>
    public class InsertFriendCodePopupMediator : Mediator
    {
        [Inject]
        public InsertFriendCodePopupView View { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        private SimplePlayer _foundPlayer;

        public override void OnRegister()
        {
            base.OnRegister();
            View.SearchClicked += OnSearch;
            View.SendRequestClicked += OnSendRequest;
            View.CloseClicked += OnClose;
            View.ResetView();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.SearchClicked -= OnSearch;
            View.SendRequestClicked -= OnSendRequest;
            View.CloseClicked -= OnClose;
        }

        private void OnSearch(string code)
        {
            // Cleared first, so after a rejected or failed search the send request can't go to an
            // earlier result.
            _foundPlayer = null;
            // A null code becomes empty and spaces are cut, e.g. "  AB12 " is searched as "AB12".
            code = code == null ? string.Empty : code.Trim();
            if (code.Length == 0)
            {
                View.ShowMessage("Enter your matey's code");
                return;
            }
            // Plain string equality, so the match is exact and case-sensitive.
            if (code == FriendsManager.ShareCode)
            {
                View.ShowMessage("This is your own code");
                return;
            }

            View.ShowSearching();
            // The view stays in the searching state until OnPlayerFound is called.
            FriendsManager.GetPlayerByCode(code, OnPlayerFound);
        }

        private void OnPlayerFound(SimplePlayer player)
        {
            if (player == null)
            {
                Debugger.Log("[Maties] No pirate found with this code");
                View.ShowMessage("No pirate found with this code");
                return;
            }

            _foundPlayer = player;
            // The island name is looked up from the player's island level for display.
            var islandName = JellyServiceLocator.ResourceManager.GetIslandName(player.IslandLevel);
            Debugger.Log(string.Format("[Maties] Found {0} ({1})", player.Name, islandName));
            View.ShowFoundPlayer(player.Name, islandName);
        }

        private void OnSendRequest()
        {
            if (_foundPlayer == null)
            {
                return;
            }

            // Checked by secret key against the current friends, so the request is not sent again
            // to an existing matey.
            if (FriendsManager.GetFriendBySecretKey(_foundPlayer.SecretKey) != null)
            {
                View.ShowMessage(_foundPlayer.Name + " is already your matey");
                return;
            }

            FriendsManager.SendFriendRequest(_foundPlayer);
            AnalyticsManager.LogFriendRequestSent(_foundPlayer.SecretKey);
            Debugger.Log("[Maties] Friend request sent to " + _foundPlayer.Name);
            View.ShowMessage("Request sent to " + _foundPlayer.Name);
            // Cleared after sending, and ShowMessage has already disabled the button, so the
            // request can't be sent twice.
            _foundPlayer = null;
            JellySingleton<ActionPopupManager, ActionPopupManager>.Instance.ShowFriendRequestSent();
        }

        private void OnClose()
        {
            View.ResetView();
            // Only deactivates the view object; the subscriptions stay until OnRemove.
            View.gameObject.SetActive(false);
        }
    }
}
