/*
 * Panel that takes the player from choosing a gift box, to choosing maties, to a timed "gifts
 * sent" message. SetState is the only place that changes State, and it shows exactly one of the
 * four child objects. The owner supplies the boxes and friends through SetGiftBoxes and
 * SetFriends. The view reports back the chosen box index, the secret keys of the chosen friends
 * and the end of the sent message through its events.
 */
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Managers.Gifting;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    /// <summary>
    /// Send-gifts panel: the player picks a gift box, then the maties to send it to; after sending a "gifts sent"
    /// message shows for a while.
    /// </summary>
    public class SendGiftsView : View
    {
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";

        [SerializeField]
        private GameObject _giftSelectionObject;
        [SerializeField]
        private GameObject _friendSelectionObject;
        [SerializeField]
        private GameObject _giftsSentObject;
        [SerializeField]
        private GameObject _noFriendsObject;
        [SerializeField]
        private Image[] _giftImages;
        [SerializeField]
        private TextMeshProUGUI _messageText;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private float _giftsSentMessageSeconds = 2f;

        private List<GiftBoxData> _giftBoxes = new List<GiftBoxData>();
        private List<GiftFriend> _friends = new List<GiftFriend>();
        /// <summary>
        /// Set from the friend count in SetFriends and cleared by ShowNoFriends. It gates both
        /// GoToSelectGiftView and OnGiftClicked.
        /// </summary>
        private bool _hasFriends;

        public event Action<int> GiftSelected;
        public event Action<List<string>> SendGiftsClicked;
        public event Action<bool> GiftsSentMessageEnded;

        public SendGiftsViewState State { get; private set; }

        public void SetGiftBoxes(List<GiftBoxData> giftBoxes)
        {
            _giftBoxes = giftBoxes ?? new List<GiftBoxData>();
            for (var i = 0; i < _giftBoxes.Count; i++)
            {
                Debugger.Log(string.Format("[Gifts] Gift box {0}: {1} - {2}", i, _giftBoxes[i].Title, _giftBoxes[i].Description));
            }
        }

        public void SetGiftImage(int giftIndex, Sprite image)
        {
            if (_giftImages != null && giftIndex >= 0 && giftIndex < _giftImages.Length)
            {
                _giftImages[giftIndex].sprite = image;
            }
        }

        public void SetFriends(IList<GiftFriend> friends)
        {
            // The list is new but the GiftFriend objects are the caller's own (IsSelected is set
            // on them in foreach, so they are class instances), so selection changes made here
            // show wherever those objects are used.
            _friends = new List<GiftFriend>(friends);
            _friends.Sort(new GiftFriend.Comparer());
            _hasFriends = _friends.Count > 0;
            // While the player is choosing maties, a friends refresh keeps that step open. In any
            // other state it goes back to gift selection, or to the no-friends message when the
            // new list is empty.
            if (State != SendGiftsViewState.FriendSelection)
            {
                GoToSelectGiftView();
            }
        }

        public void ShowNoFriends()
        {
            _hasFriends = false;
            SetState(SendGiftsViewState.NoFriends, _noFriendsObject);
            _messageText.text = "Add maties to send them gifts";
        }

        public void GoToSelectGiftView()
        {
            if (!_hasFriends)
            {
                ShowNoFriends();
                return;
            }
            SetState(SendGiftsViewState.GiftSelection, _giftSelectionObject);
            _messageText.text = "Choose a gift";
        }

        /// <summary>Button handler of a gift box.</summary>
        public void OnGiftClicked(int giftIndex)
        {
            // With 3 boxes, index 3 does nothing. Selections are cleared before GiftSelected
            // fires, so each gift starts with nobody picked.
            if (giftIndex < 0 || giftIndex >= _giftBoxes.Count || !_hasFriends)
            {
                return;
            }
            SetState(SendGiftsViewState.FriendSelection, _friendSelectionObject);
            _messageText.text = "Send " + _giftBoxes[giftIndex].Title + " to your maties";
            foreach (var friend in _friends)
            {
                friend.IsSelected = false;
                Debugger.Log(string.Format("[Gifts] {0}{1}", friend.Name, friend.IsAlreadySentTo ? " (already sent)" : string.Empty));
            }
            GiftSelected.SafeInvoke(giftIndex);
        }

        public void OnSelectAllClicked()
        {
            foreach (var friend in _friends)
            {
                friend.IsSelected = true;
            }
        }

        public void OnSendClicked()
        {
            var ids = new List<string>();
            foreach (var friend in _friends)
            {
                // Friends already sent to are skipped even when selected. With 5 friends after
                // Select All, of whom 2 were already sent to, 3 keys go out.
                if (friend.IsSelected && !friend.IsAlreadySentTo)
                {
                    ids.Add(friend.SecretKey);
                }
            }
            // The state check runs after the keys are gathered. A Send click outside friend
            // selection, or with nobody new picked, does nothing and leaves the selections as they
            // are.
            if (State != SendGiftsViewState.FriendSelection || ids.Count == 0)
            {
                return;
            }

            Debugger.Log(string.Format("[Gifts] Gifts sent to {0} maties", ids.Count));
            SendGiftsClicked.SafeInvoke(ids);
            foreach (var friend in _friends)
            {
                friend.IsSelected = false;
            }
            SetState(SendGiftsViewState.GiftsSent, _giftsSentObject);
            _messageText.text = "Gifts sent!";
            StartCoroutine(EndGiftsSentMessage());
        }

        public void Reset()
        {
            foreach (var friend in _friends)
            {
                friend.IsSelected = false;
            }
            GoToSelectGiftView();
        }

        public void Close()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
        }

        private System.Collections.IEnumerator EndGiftsSentMessage()
        {
            yield return new WaitForSeconds(_giftsSentMessageSeconds);
            // Goes back to gift selection only if some friend is still unsent. Otherwise the sent
            // message stays, and listeners learn from the false argument that nobody is left.
            var hasFriendsToSend = _friends.Exists(f => !f.IsAlreadySentTo);
            if (hasFriendsToSend)
            {
                GoToSelectGiftView();
            }
            GiftsSentMessageEnded.SafeInvoke(hasFriendsToSend);
        }

        private void SetState(SendGiftsViewState state, GameObject shown)
        {
            State = state;
            // Each object is compared with shown by reference, so exactly the passed object ends
            // up active.
            _giftSelectionObject.SetActive(shown == _giftSelectionObject);
            _friendSelectionObject.SetActive(shown == _friendSelectionObject);
            _giftsSentObject.SetActive(shown == _giftsSentObject);
            _noFriendsObject.SetActive(shown == _noFriendsObject);
        }
    }
}
