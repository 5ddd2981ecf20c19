/*
 * Mediator for the invite popup. On registration it wires the view's four button events and
 * initializes the view with the player's share code and the Facebook login state; on removal it
 * unwires the same four. Sharing asks the friends manager for a share link asynchronously and
 * passes a formatted message to the share service only once a non-empty link arrives. A Facebook
 * invite closes the popup and then hands off to the GUI manager singleton.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Managers.Friends;
using Assets.Scripts.Managers.Analytics;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    /// <summary>
    /// "Invite maties" popup: shows the share code, hands the share link to the share service, opens the
    /// friend-code panel and sends Facebook invites.
    /// </summary>
    public class InviteMatiesPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        private const string SHARE_SUBJECT = "Be my matey!";
        /// <summary>
        /// {0} takes the share code and {1} the link, so code ABC with link L gives "Add me as a
        /// matey with my code ABC: L".
        /// </summary>
        private const string SHARE_TEXT_FORMAT = "Add me as a matey with my code {0}: {1}";

        [Inject]
        public InviteMatiesPopupView View { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public IShareGameService ShareGameService { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            View.ShareCodeClicked += OnShareCode;
            View.InsertCodeClicked += OnInsertCode;
            View.FacebookInviteClicked += OnFacebookInvite;
            View.CloseClicked += ClosePopupRequested;

            // Read once at registration, so a login made while the popup is open does not change
            // what the view was initialized with.
            var canInviteFacebook = JellyServiceLocator.PirateKingsFacebook.IsLoggedIn;
            View.Initialize(FriendsManager.ShareCode, canInviteFacebook);
            Debugger.Log("[Maties] Invite maties - your code: " + FriendsManager.ShareCode);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.ShareCodeClicked -= OnShareCode;
            View.InsertCodeClicked -= OnInsertCode;
            View.FacebookInviteClicked -= OnFacebookInvite;
            View.CloseClicked -= ClosePopupRequested;
        }

        protected override void ClosePopupRequested()
        {
            CloseView(View);
        }

        private void OnShareCode()
        {
            // The code is read before the asynchronous link request, so the message uses the code
            // as it was at click time even when the callback runs later.
            var code = FriendsManager.ShareCode;
            FriendsManager.GetShareLink(link =>
            {
                // A null or empty link ends the share here, before analytics and the share
                // service, so no message goes out without a link.
                if (string.IsNullOrEmpty(link))
                {
                    Debugger.Log("[Maties] No share link available", Debugger.LogLevelType.Warn);
                    return;
                }
                AnalyticsManager.LogShareMyCodeClicked(link, ShareMyCodeButtonType.Share);
                Debugger.Log("[Maties] Sharing link " + link);
                ShareGameService.ShareMessage(SHARE_SUBJECT, string.Format(SHARE_TEXT_FORMAT, code, link));
            });
        }

        private void OnInsertCode()
        {
            AnalyticsManager.LogAddFriendByCodeClicked();
            View.ShowInsertFriendCode();
        }

        private void OnFacebookInvite()
        {
            // The popup is closed before the invite call, so it does not stay open behind the
            // invite flow.
            CloseView(View);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.InviteFriends("maties");
        }
    }
}
