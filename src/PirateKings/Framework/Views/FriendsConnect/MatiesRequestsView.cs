/*
 * Shows the friend requests panel: a loading icon, then either the sorted request list with its
 * count or an empty view. Callers show the icon with SetLoadingState and later pass the fetched
 * requests to InitializeRequestsList, which hides it again.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using System.Collections.Generic;

    using UnityEngine;
    using TMPro;

    using strange.extensions.mediation.impl;

    using PirateKings.Assets.Scripts.GUI.VirtualItemList;
    using global::MideRel.Extensions;


    public class MatiesRequestsView : View
    {
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";

        private const string MATIES_REQUESTS_COUNT_TEXT_FORMAT = "{0} requests are waiting";



        [SerializeField]
        private GameObject _withFriendsView;
        [SerializeField]
        private GameObject _withoutFriendsView;
        [SerializeField]
        private GameObject _loadingIcon;

        [SerializeField]
        private TextMeshProUGUI _totalRequestsCountText;

        [SerializeField]
        private MatiesRequestsListView _matiesRequestsListView;

        [SerializeField]
        private Animator _animator;



        private readonly MatiesRequestViewData.Comparer _matiesRequestsComparer = new MatiesRequestViewData.Comparer();



        public event System.Action InviteMoreButtonClicked;



        /// <summary>
        /// Sorts the caller's list in place with the request comparer before passing it to the
        /// list. With 3 requests the header reads "3 requests are waiting". An empty list skips the
        /// text and list setup and only switches to the empty view.
        /// </summary>
        public void InitializeRequestsList(List<MatiesRequestViewData> requests)
        {
            var hasRequests = (requests.Count > 0);

            if (hasRequests)
            {
                _totalRequestsCountText.text = string.Format(MATIES_REQUESTS_COUNT_TEXT_FORMAT, requests.Count);
                requests.Sort(_matiesRequestsComparer);
                _matiesRequestsListView.Init(requests);
            }

            _withFriendsView.SetActive(hasRequests);
            _withoutFriendsView.SetActive(!hasRequests);

            _loadingIcon.SetActive(false);
        }


        /// <summary>
        /// Only shows the icon; InitializeRequestsList is the call that hides it.
        /// </summary>
        public void SetLoadingState()
        {
            _loadingIcon.SetActive(true);
        }

        public void Close()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
        }


        public void InviteMoreButtonHandler()
        {
            InviteMoreButtonClicked.SafeInvoke();
        }
    }
}
