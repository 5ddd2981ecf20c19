/*
 * Lays out a bundle's contents in a fixed array of slots set up in the scene. Awake maps four
 * resource types to their sprites. ApplyBundleItems fills slots in order with a sprite and
 * formatted amount, then activates each filled slot. Slots past the item count are not touched,
 * and items past the slot count are not shown.
 */
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.PremiumStore {
    public class BundleItemsLayout: MonoBehaviour {
        private const string CASH_FORMAT_STRING = "{0:n0}"; // comma decimal format

        [SerializeField] private Sprite _cashSprite;
        [SerializeField] private Sprite _spinsSprite;
        [SerializeField] private Sprite _shieldSprite;
        [SerializeField] private Sprite _dailyCoinSprite;

        [SerializeField] private BundleItemsLayoutItem[] _itemsLayouts;

        /// <summary>
        /// Filled in Awake with Cash, Spins, SlotMachineCoin and Shield only.
        /// </summary>
        private IDictionary<PlayerResourceType, Sprite> _bundleTypeToSprite = new Dictionary<PlayerResourceType, Sprite>();

        private void Awake() {
            _bundleTypeToSprite.Add(PlayerResourceType.Cash, _cashSprite);
            _bundleTypeToSprite.Add(PlayerResourceType.Spins, _spinsSprite);
            _bundleTypeToSprite.Add(PlayerResourceType.SlotMachineCoin, _dailyCoinSprite);
            _bundleTypeToSprite.Add(PlayerResourceType.Shield, _shieldSprite);
        }

        public void ApplyBundleItems(IList<BundleItem> bundleItems) {
            for (int i = 0; i < _itemsLayouts.Length; i++) {
                // This stops once i reaches the item count. With 3 items and 5 slots, slots 0 to 2
                // are filled and slots 3 and 4 keep their previous state.
                if (i + 1 > bundleItems.Count) {
                    break;
                }

                BundleItemsLayoutItem layout = _itemsLayouts[i];
                BundleItem item = bundleItems[i];

                // The indexer throws KeyNotFoundException for any resource type not added in
                // Awake.
                Sprite sprite = _bundleTypeToSprite[item.Valuable];
                string amountText = FormatAmountAccordingValuable(item.Valuable, item.Amount);
                layout.SetData(sprite, amountText);
                
                layout.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Only Cash goes through the cash helper. Every other type uses plain ToString, so 50
        /// spins shows "50".
        /// </summary>
        private string FormatAmountAccordingValuable(PlayerResourceType valuable, int amount) {
            switch (valuable) {
                case PlayerResourceType.Cash:
                    return CashAmountFormatHelper.GetStringForAmountWithPeriod(amount); ;
            }

            return amount.ToString();
        }
    }
}
