/*
 * Holds the ordered icons a powerup carousel cycles through. Index 0 is always the default SpinCap
 * item added by the constructor. New powerups are inserted at index 1, so the newest follows the
 * default. MoveNext walks the list with wrap-around and raises NewLoopStarted when it wraps back
 * to the default. Duplicate types are rejected, and the default entry is never removed.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    public class PowerupsCarousel
    {
        public PowerupsCarousel()
        {
            _internalList.Add(new PowerupIconItem(true, PowerupType.SpinCap));
        }

        public event Action NewLoopStarted;
        public event Action PowerupAdded;
        public event Action PowerupRemoved;

        /// <summary>
        /// Position of the last item MoveNext returned; 0 is the default entry.
        /// </summary>
        private int _currentPowerupIndex;
        private readonly IList<PowerupIconItem> _internalList = new List<PowerupIconItem>();

        /// <summary>
        /// Returns -1 if a non-default item of this type exists. Otherwise it inserts at 1 and
        /// resets the index to 0, so the next MoveNext returns the new item, and returns 0. A
        /// non-default SpinCap can be added because Contains ignores the default entry.
        /// </summary>
        public int AddPowerup(PowerupType powerup)
        {
            if (Contains(powerup))
            {
                return -1;
            }

            PowerupIconItem item = new PowerupIconItem(false, powerup);
            _internalList.Insert(1, item);

            _currentPowerupIndex = 0;

            PowerupAdded.SafeInvoke();
            return _currentPowerupIndex;
        }

        /// <summary>
        /// Only non-default entries can be removed. After a removal the index resets to 0 and
        /// PowerupRemoved fires; a missing type changes nothing.
        /// </summary>
        public void Remove(PowerupType type)
        {
            if (_internalList.Count == 1)
            {
                return;
            }

            int index = GetIndexOf(type);

            if (index < 0)
            {
                return;
            }

            _internalList.RemoveAt(index);
            _currentPowerupIndex = 0;

            PowerupRemoved.SafeInvoke();
        }

        /// <summary>
        /// Example with [default, A, B]: the next MoveNext gives (1+1)%3 = 2, which is B. With two
        /// items it gives (1+1)%2 = 0, the default, and NewLoopStarted fires.
        /// </summary>
        public void Reset()
        {
            _currentPowerupIndex = 1;
        }

        public PowerupIconItem MoveNext()
        {
            // With only the default entry, it is returned without changing the index or raising
            // events.
            if (_internalList.Count == 1)
            {
                return _internalList[0];
            }

            int oldIndex = _currentPowerupIndex;
            // Example with [default, A, B] and index 2: (2+1)%3 = 0, so the default is returned
            // and NewLoopStarted fires because the old index was above 0.
            _currentPowerupIndex = (_currentPowerupIndex + 1) % _internalList.Count;
            int curIndex = _currentPowerupIndex;

            if (oldIndex > 0 && curIndex == 0)
            {
                NewLoopStarted.SafeInvoke();
            }

            return _internalList[_currentPowerupIndex];
        }

        private int GetIndexOf(PowerupType type)
        {
            if (_internalList.Count == 1)
            {
                return -1;
            }

            // Starts at 1 to skip the default entry.
            for (int collectionIndex = 1; collectionIndex < _internalList.Count; collectionIndex++)
            {
                PowerupIconItem item = _internalList[collectionIndex];

                if (item.Type == type && !item.IsDefault)
                {
                    return collectionIndex;
                }
            }

            return -1;
        }

        private bool Contains(PowerupType type)
        {
            foreach (PowerupIconItem item in _internalList)
            {
                if (item.Type == type && !item.IsDefault)
                {
                    return true;
                }
            }

            return false;
        }

        #region Inner Types

        public class PowerupIconItem
        {
            public PowerupIconItem(bool isDefault, PowerupType type)
            {
                IsDefault = isDefault;
                Type = type;
            }

            public bool IsDefault { get; private set; }
            public PowerupType Type { get; private set; }
        }
        #endregion
    }
}
