/*
 * Wraps a SimplePlayer as an entry of the shield-gift list, exposing name, key, Facebook id and
 * avatar, and holding its own selection flag. TrySelect and Deselect raise Selected or Deselected
 * only when the flag actually changes. Entries can be filtered by a name substring and ordered
 * either by SecretKey or, through the nested comparer, by name.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;

namespace PirateKings.GUI.SendShield
{
    public class ShieldGiftFriend : IFilterable, IComparable<ShieldGiftFriend>
    {
        public event Action<ShieldGiftFriend> Selected;
        public event Action<ShieldGiftFriend> Deselected;
        private readonly SimplePlayer _friendData;
        private bool _isIsSelected;

        public bool IsSelected
        {
            get { return _isIsSelected; }
        }

        public ShieldGiftFriend(SimplePlayer friendData)
        {
            _friendData = friendData;
        }


        public string FriendName
        {
            get { return _friendData.Name; }
        }

        public string SecretKey
        {
            get { return _friendData.SecretKey; }
        }

        public string FBID
        {
            // A Facebook id of 0 means none and is returned as null; the row view then falls back
            // to the pirate avatar.
            get { return _friendData.FBID == 0 ? null : _friendData.FBID.ToString(); }
        }

        public string PirateAvaterId
        {
            get { return _friendData.PirateAvatar; }
        }

        public int CompareTo(ShieldGiftFriend right)
        {
            // Case-insensitive, culture-invariant ordering by SecretKey; ordering by name is done
            // by ShieldGiftFriendComparer.
            return string.Compare(SecretKey, right.SecretKey, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool TrySelect()
        {
            // A second call returns false and raises no event.
            if (_isIsSelected)
            {
                return false;
            }
            _isIsSelected = true;
            Selected.SafeInvoke(this);
            return true;
        }

        public void Deselect()
        {
            if (!_isIsSelected)
            {
                return;
            }
            _isIsSelected = false;
            Deselected.SafeInvoke(this);
        }

        public bool IncludedInFilter(string filter)
        {
            // Case-insensitive substring match; an empty filter matches every name.
            return _friendData.Name.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public class ShieldGiftFriendComparer : IComparer<ShieldGiftFriend>
        {
            public int Compare(ShieldGiftFriend left, ShieldGiftFriend right)
            {
                // Null entries sort after all others.
                if (left == null)
                {
                    return 1;
                }

                if (right == null)
                {
                    return -1;
                }

                return string.Compare(left.FriendName, right.FriendName, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
