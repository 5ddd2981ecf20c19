/*
 * Presents a powerup purchase popup whose setters fill the price, currency code and description
 * and toggle a sale ribbon. The close button reports through the base CloseClicked event, and the
 * purchase button raises PurchaseButtonClicked.
 */
using PirateKings.Framework.Views;
using UnityEngine;
using MideRel.Extensions;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class BuyFasterMinersPowerupPopupView : BasePopupView
    {
        [SerializeField]
        private Text _explanationText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _powerupPriceText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _powerupPriceCurrencyCode;
        [SerializeField]
        private GameObject _saleRibbonGameObject;
        [SerializeField]
        private TMPro.TextMeshProUGUI _discountAmountTmText;


        public event System.Action PurchaseButtonClicked;

        public void SetSale(string discountAmountPercentage)
        {
            _saleRibbonGameObject.SetActive(true);
            // The percent sign is added here, so callers pass only the number; for example, "25"
            // shows as "25%".
            _discountAmountTmText.text = $"{discountAmountPercentage}%";
        }

        public void SetNonSale()
        {
            // Only hides the ribbon; the last discount text stays on it.
            _saleRibbonGameObject.SetActive(false);
        }

        public void SetPopupPrice(string price, string currency)
        {
            _powerupPriceText.text = price;
            _powerupPriceCurrencyCode.text = currency;
        }

        public void SetPopupDescription(string explanation)
        {
            _explanationText.text = explanation;
        }

        public void OnClosePopupButtonClicked()
        {
            ReportCloseClicked();
        }

        public void OnPurchaseButtonClicked()
        {
            PurchaseButtonClicked.SafeInvoke();
        }
    }
}
