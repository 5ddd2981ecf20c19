/*
 * Switches the popup between three exclusive parts (friends list, add-maties and shield-sent)
 * through SetState, and sets a matching title for each. InitializeFriendsList keeps the given
 * friends and draws the list through ApplyFilter with the last applied filter, so a refreshed list
 * stays filtered; edits in the filter field redraw it the same way. Send and invite taps are only
 * reported as events. The listener enables the send button and chooses the shield-sent state.
 * CloseAfterSendDelay just exposes the inspector delay.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.Facebook.FourthShield;
using PirateKings.Framework.Views;
using PirateKings.GUI.SendShield;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    /// <summary>
    /// Popup listing the player's maties to send the extra shield to, with a name filter, an "add maties" state
    /// when there are none and a "shield sent" state.
    /// </summary>
    public class SendShieldToFriendView : BasePopupView
    {
        [SerializeField]
        private SendShieldFriendsList _friendsList;

        [SerializeField]
        private UnityEngine.UI.Button _sendButton;

        [SerializeField]
        private GameObject _friendsListObject;

        [SerializeField]
        private GameObject _addMatiesObject;

        [SerializeField]
        private GameObject _shieldSentObject;

        [SerializeField]
        private FacebookNoFriendsFourthShield _noFriends;

        [SerializeField]
        private TextMeshProUGUI _titleText;

        /// <summary>
        /// Seconds; the view only exposes this value and never waits on it itself.
        /// </summary>
        [SerializeField]
        private float _closeAfterSendDelay = 2f;

        /// <summary>
        /// Starts empty, so filtering before InitializeFriendsList shows an empty list.
        /// InitializeFriendsList later puts the caller's list object itself here.
        /// </summary>
        private List<ShieldGiftFriend> _friends = new List<ShieldGiftFriend>();

        public event Action SendButtonClicked;
        public event Action InviteFriendsButtonClicked;

        public float CloseAfterSendDelay { get { return _closeAfterSendDelay; } }

        /// <summary>
        /// Null until a filter is first applied, which ApplyFilter treats like an empty filter that
        /// shows everyone.
        /// </summary>
        public string AppliedFilter { get; private set; }

        /// <summary>The no-maties part's invite button asks, as the popup's own invite button does.</summary>
        protected override void Awake()
        {
            base.Awake();
            // The no-maties part is optional; without it, only the popup's own invite button
            // raises InviteFriendsButtonClicked.
            if (_noFriends != null)
            {
                _noFriends.InviteButtonClicked += OnInviteFriendsButton;
            }
        }

        public void InitializeFriendsList(List<ShieldGiftFriend> friends)
        {
            _friends = friends;
            SetState(_friendsListObject);
            _titleText.text = "Send a shield to a matey";
            // Reapplies the previous filter to the new friends, so text typed earlier keeps
            // working after a refresh.
            ApplyFilter(AppliedFilter);
            ReportPopupShown();
        }

        public void SwitchToAddMatiesView()
        {
            SetState(_addMatiesObject);
            _titleText.text = "Add maties to send them shields";
            ReportPopupShown();
        }

        /// <summary>
        /// Unlike the other two switches, this one does not report the popup as shown; it only
        /// swaps the part and the title.
        /// </summary>
        public void SwitchToShieldSentView()
        {
            SetState(_shieldSentObject);
            _titleText.text = "Shield sent!";
        }

        public void SetSendButtonInteractable(bool interactable)
        {
            _sendButton.interactable = interactable;
        }

        public void OnFilterChanged(string filter)
        {
            ApplyFilter(filter);
        }

        public void OnSendButton()
        {
            SendButtonClicked.SafeInvoke();
        }

        public void OnInviteFriendsButton()
        {
            InviteFriendsButtonClicked.SafeInvoke();
        }

        public void OnCloseButton()
        {
            ReportCloseClicked();
        }

        private void ApplyFilter(string filter)
        {
            AppliedFilter = filter;
            var shown = new List<ShieldGiftFriend>();
            foreach (var friend in _friends)
            {
                // An empty or null filter lets every friend through; otherwise the friend's own
                // IncludedInFilter decides.
                if (string.IsNullOrEmpty(filter) || friend.IncludedInFilter(filter))
                {
                    shown.Add(friend);
                }
            }
            // The list is sorted after filtering, so the order comes from ShieldGiftFriendComparer
            // and not from the input list.
            shown.Sort(new ShieldGiftFriend.ShieldGiftFriendComparer());
            _friendsList.Init(shown);
        }

        private void SetState(GameObject active)
        {
            // Each part is active only when it is the object passed in, so at most one shows.
            // Passing any other object hides all three.
            _friendsListObject.SetActive(active == _friendsListObject);
            _addMatiesObject.SetActive(active == _addMatiesObject);
            _shieldSentObject.SetActive(active == _shieldSentObject);
        }
    }
}
