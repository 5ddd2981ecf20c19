/*
 * Fills one premium store pack from a PremiumItem. The amount is formatted with group separators,
 * the price and currency code come from ShopManager by the pack's ID, and the badges follow the
 * item's flags. Every label, badge and the button may be missing from the prefab; each is
 * null-checked. Init can run again on the same object, and a tap forwards the stored item to the
 * gameplay event bus.
 */
using MideRel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.GUI.Store
{
    /// <summary>
    /// One pack in the premium store: amount, price and best-value/best-seller badges. A tap reports
    /// the pack on the gameplay event bus, where the store buys it.
    /// </summary>
    public class PremiumStoreItemNew : MonoBehaviour
    {
        /// <summary>
        /// Group separators and no decimals in the current culture, e.g. 25000 becomes "25,000"
        /// under an English culture.
        /// </summary>
        private const string AMOUNT_FORMAT = "{0:n0}";

        [SerializeField] private TextMeshProUGUI _amountText = null;
        [SerializeField] private TextMeshProUGUI _priceText = null;
        [SerializeField] private TextMeshProUGUI _currencyText = null;
        [SerializeField] private GameObject _bestValueBadge = null;
        [SerializeField] private GameObject _bestSellerBadge = null;
        [SerializeField] private UnityEngine.UI.Button _button = null;

        private PremiumItem _item;

        public void Init(PremiumItem item, int index)
        {
            _item = item;
            // Named after the pack so a tap can be aimed at it.
            gameObject.name = item.ID;

            string amount = string.Format(AMOUNT_FORMAT, item.Amount);
            string price = ShopManager.Instance.GetFormattedPrice(item.ID);
            string currency = ShopManager.Instance.GetCurrencyCode(item.ID);
            SetText(_amountText, amount);
            SetText(_priceText, price);
            SetText(_currencyText, currency);
            if (_bestValueBadge != null) { _bestValueBadge.SetActive(item.IsItemBestValue); }
            if (_bestSellerBadge != null) { _bestSellerBadge.SetActive(item.IsItemBestSeller); }

            // Falls back to a Button on this same object when none is assigned; with neither, taps
            // are never wired.
            var button = _button != null ? _button : GetComponent<UnityEngine.UI.Button>();
            if (button != null)
            {
                // Removed before adding so repeated Init calls leave exactly one OnClick listener
                // and a tap reports once.
                button.onClick.RemoveListener(OnClick);
                button.onClick.AddListener(OnClick);
            }

            // The log shows the index one-based, so index 0 is logged as "Store pack 1".
            Debugger.Log(string.Format("Store pack {0}: {1} {2} for {3} {4}{5}{6}", index + 1, amount, item.Type, price, currency,
                item.IsItemBestValue ? " (best value)" : string.Empty, item.IsItemBestSeller ? " (best seller)" : string.Empty));
        }

        public void OnClick()
        {
            // A tap that comes before Init has no pack to report and is dropped.
            if (_item == null) { return; }
            Debugger.Log("Store: tapped " + _item.ID);
            JellyServiceLocator.GameplayEventBus.ReportPremiumItemClicked(_item);
        }

        private static void SetText(TextMeshProUGUI text, string value)
        {
            if (text != null) { text.text = value; }
        }
    }
}
