/*
 * Shows a store bundle's contents by passing each bundle item to its layout slot, or hides every
 * slot's icons.
 */
using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Store
{
    public class StoreBundleItemsLayout : MonoBehaviour
    {
        [SerializeField] private StoreBundleLayoutItem[] _layoutItems;

        /// <summary>
        /// The list needs at least one entry per slot; extra entries are ignored.
        /// </summary>
        public void ConfigureLayout(IList<BundleItem> parameters)
        {
            for (int i = 0; i < _layoutItems.Length; i++)
            {
                var layoutItem = _layoutItems[i];
                var parameter = parameters[i];
                layoutItem.ConfigureItem(parameter);
            }
        }

        public void HideAllItems()
        {
            foreach (var layoutItem in _layoutItems)
            {
                layoutItem.TurnAllItemsOff();
            }
        }
    }
}
