/*
 * Wraps a FriendRequest with a display state that any caller can change and that starts as
 * Enabled, and supplies a comparer for sorting these entries.
 */
using System.Collections.Generic;
using PirateKings.Managers.Friends;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MatiesRequestViewData
    {
        public MatiesRequestViewData(FriendRequest friendRequest)
        {
            CurrentState = State.Enabled;
            FriendRequest = friendRequest;
        }

        public enum State
        {
            Enabled,
            Confirmed,
            Declined
        }


        public State CurrentState { get; set; }

        public FriendRequest FriendRequest { get; private set; }

        public class Comparer : Comparer<MatiesRequestViewData>
        {
            /// <summary>
            /// Orders entries by CreatedDate with the newest first and null entries last. A later
            /// date sorts ahead of an earlier one, and equal dates return 0. When both entries are
            /// null the result is 1, because left is checked first.
            /// </summary>
            public override int Compare(MatiesRequestViewData left, MatiesRequestViewData right)
            {
                if (left == null)
                    return 1;
                if (right == null)
                    return -1;

                
                if(left.FriendRequest.CreatedDate > right.FriendRequest.CreatedDate)
                    return -1;
                if (left.FriendRequest.CreatedDate < right.FriendRequest.CreatedDate)
                    return 1;
                return 0;
            }
        }
    }
}
