/*
 * Drives the friend requests indicator animation and passes on its click.
 * SetFriendRequestNotification fires one of two animator triggers depending on whether a new
 * request exists, and the click handler raises Clicked for a listener.
 */
namespace PirateKings.Framework.Views.FriendsConnector
{
    using System;

    using UnityEngine;

    using strange.extensions.mediation.impl;

    using global::MideRel.Extensions;


    public class FriendsConnectorIndicatorView : View
    { 
        private const string NEW_FRIEND_REQUEST = "NewFriendRequest";
        private const string NO_NEW_FRIEND_REQUEST = "NoFriendRequest";


        [SerializeField]
        private Animator _indicatorAnimator;



        public event Action Clicked;
        
        

        public void SetFriendRequestNotification(bool hasNewFriendRequest)
        {
            // true fires NewFriendRequest; false fires NoFriendRequest.
            var outputTriggerName = hasNewFriendRequest ? NEW_FRIEND_REQUEST : NO_NEW_FRIEND_REQUEST;
            _indicatorAnimator.SetTrigger(outputTriggerName);
        }


        public void HandleIndicatorClicked()
        {
            Clicked.SafeInvoke();
        }
    }
}
