/*
 * Shows the player's friends list with a live search by name. InitializeFriendsList keeps the full
 * list and displays it sorted. Each search keystroke goes into a UniRx subject, and only the last
 * text after a pause of the throttle time is applied: it filters the full list by name, or
 * restores the full list when the text is empty. Every display path goes through
 * SortAndSetFriendsList, which sorts the list, feeds the virtual list and updates the count text.
 * Switching between the empty panel and the list panel is left to the caller, through
 * SetNoFriendsState and SetWithFriendsView.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using System.Collections.Generic;
    using System;

    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    using UniRx;

    using strange.extensions.mediation.impl;

    using PirateKings.Assets.Scripts.GUI.VirtualItemList;
    using global::MideRel.Extensions;

    public class MyMatiesView : View
    {
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";


        [SerializeField]
        private TextMeshProUGUI _totalFriendsText;
        [SerializeField]
        private GameObject      _noFriendsGameObject;
        [SerializeField]
        private GameObject      _friendsListGameObject;

        [SerializeField]
        private MyMatiesListView _myMatiesListView;
        [SerializeField]
        private InputField       _inputField;
        
        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// Seconds of typing pause before a search runs. It is read once in Awake, so changing it
        /// afterwards has no effect.
        /// </summary>
        [SerializeField, Range(0.1f, 2)]
        private float _throttelingTime = 0.5f;


        private readonly Subject<string>          _searchFieldTexChangedSubject = new Subject<string>();
        private readonly IComparer<MyMatiesViewData>  _myMatiesViewDataComparer = new MyMatiesViewData.MyMatiesViewDataComparer();
        
        private          List<MyMatiesViewData> _friends;

        public event Action OnAddNewButton;



        protected override void Awake()
        {
            base.Awake();

            // Throttle forwards a value only after no newer one arrives for the throttle time. For
            // example, quickly typing "a", "an", "ann" runs a single search for "ann".
            _searchFieldTexChangedSubject.Throttle(TimeSpan.FromSeconds(_throttelingTime))
                                         .Subscribe(OnSearchTextThrottleEnd);
        }


        public void InitializeFriendsList(List<MyMatiesViewData> friends)
        {
            // The same list instance is kept and is sorted in place, so _friends stays sorted for
            // later searches.
            _friends = friends;
            SortAndSetFriendsList(friends);
        }

        public void OnSearchFriendsTextChange(string textForFilter)
        {
            _searchFieldTexChangedSubject.OnNext(textForFilter);
        }


        private void OnSearchTextThrottleEnd(string textForFilter)
        {
            var filterTextHasValue = !string.IsNullOrEmpty(textForFilter);

            if (filterTextHasValue)
            {
                FilterList(textForFilter);
            }
            else
            {
                SortAndSetFriendsList(_friends);
            }
        }


        /// <summary>
        /// Case-insensitive substring match on the name, e.g. "ann" matches "Joanna". Needs
        /// InitializeFriendsList to have set _friends first.
        /// </summary>
        private void FilterList(string filterText)
        {
            List<MyMatiesViewData> filteredFriends = new List<MyMatiesViewData>();
            foreach (MyMatiesViewData viewData in _friends)
            {
                var friendNameContainsFilterText = viewData.SimplePlayer.Name.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
                
                if (friendNameContainsFilterText)
                {
                    filteredFriends.Add(viewData);
                }
            }
            SortAndSetFriendsList(filteredFriends);
        }

        
        public void SortAndSetFriendsList(List<MyMatiesViewData> friends)
        {
            friends.Sort(_myMatiesViewDataComparer);
            _myMatiesListView.Init(friends);
            // The count reflects the list just displayed, so while a filter is active it is the
            // number of matches, not of all friends.
            SetMatiesCountText(friends);
        }


        private void SetMatiesCountText(List<MyMatiesViewData> friends)
        {
            var friendsCount = friends.IsNullOrEmpty()? 0 : friends.Count;
            var maties       = " Maties";
            // Exactly one friend gives "1 Matey"; 0 or several give e.g. "0 Maties" or "5 Maties".
            if (friendsCount == 1)
            {
                maties = " Matey";
            }

            _totalFriendsText.text = friendsCount + maties;
        }


        public void SetNoFriendsState()
        {
            _noFriendsGameObject.SetActive(true);
            _friendsListGameObject.SetActive(false);
        }


        public void SetWithFriendsView()
        {
            _noFriendsGameObject.SetActive(false);
            _friendsListGameObject.SetActive(true);
        }


        public void OnAddNewBtn()
        {
            OnAddNewButton.SafeInvoke();
        }


        public void Close()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            ClearSearchInputField();
        }
        
        public void ClearSearchInputField()
        {
            _inputField.text = string.Empty;
        }
    }
}
