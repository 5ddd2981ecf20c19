/*
 * Shows the player's share code and relays the popup's share, insert-code and Facebook-invite
 * buttons as events without acting on them. Initialize is the entry point: it sets the code text,
 * shows the Facebook button only when the caller allows it, hides the embedded friend-code panel
 * and reports the popup as shown. ShowInsertFriendCode is the only call here that turns that panel
 * back on.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    /// <summary>
    /// "Invite maties" popup: shows the player's share code and offers sharing the code link, typing a friend's
    /// code and inviting Facebook friends.
    /// </summary>
    public class InviteMatiesPopupView : BasePopupView
    {
        [SerializeField]
        private TextMeshProUGUI _shareCodeText;

        [SerializeField]
        private InsertFriendCodePopupView _insertFriendCodeView;

        [SerializeField]
        private GameObject _facebookInviteButton;

        public event Action ShareCodeClicked;
        public event Action InsertCodeClicked;
        public event Action FacebookInviteClicked;

        public void Initialize(string shareCode, bool canInviteFacebookFriends)
        {
            _shareCodeText.text = shareCode;
            _facebookInviteButton.SetActive(canInviteFacebookFriends);
            // Hidden on every Initialize, so a reopened popup never starts with the code panel
            // left open.
            _insertFriendCodeView.gameObject.SetActive(false);
            ReportPopupShown();
        }

        public void ShowInsertFriendCode()
        {
            _insertFriendCodeView.gameObject.SetActive(true);
        }

        public void OnShareCodeButton()
        {
            ShareCodeClicked.SafeInvoke();
        }

        public void OnInsertCodeButton()
        {
            InsertCodeClicked.SafeInvoke();
        }

        public void OnFacebookInviteButton()
        {
            FacebookInviteClicked.SafeInvoke();
        }

        public void OnCloseButton()
        {
            ReportCloseClicked();
        }
    }
}
