/*
 * Mediator of the faster-miners offer popup. Initialize subscribes to the view's close and
 * purchase clicks, then looks up the MinersSpeed power-up and fills in its description, its store
 * price and currency, and the sale state; Remove unsubscribes. A purchase click does not buy
 * anything here: it dispatches BuyPowerupButtonClickSignal with the power-up type, the popup's
 * object and a MyIslands trigger.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.InAppPurchase;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    /// <summary>
    /// Offer popup of the faster-miners power-up: shows its description, price and sale, and sends
    /// the buy click to the power-up purchase command, which closes the popup on success.
    /// </summary>
    public class BuyFasterMinersPowerupPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public BuyFasterMinersPowerupPopupView View { get; set; }

        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        [Inject]
        public BuyPowerupButtonClickSignal BuyPowerupSignal { get; set; }

        protected override void Initialize()
        {
            View.CloseClicked += OnCloseClicked;
            View.PurchaseButtonClicked += OnPurchaseClicked;

            var fasterMiners = PowerupManager.GetPowerUp(PowerupType.MinersSpeed) as MinersSpeedPowerup;
            // When there is no MinersSpeedPowerup, whether missing or of another type, the popup
            // keeps its default texts. The click handlers are already attached by then, so close
            // and purchase still respond.
            if (fasterMiners == null) { return; }

            string price = ShopManager.Instance.GetFormattedPrice(fasterMiners.PremiumItemID);
            string currency = ShopManager.Instance.GetCurrencyCode(fasterMiners.PremiumItemID);
            View.SetPopupDescription(fasterMiners.Description);
            View.SetPopupPrice(price, currency);

            PremiumItem item;
            // A sale shows only when the shop knows the item and its discount is positive. A
            // missing item or a discount of 0 shows the non-sale layout. The discount is passed to
            // the view as plain ToString text, so 30 becomes "30".
            if (ShopManager.Instance.PremiumItems.TryGetValue(fasterMiners.PremiumItemID, out item) && item.ItemDiscountAmount > 0)
            {
                View.SetSale(item.ItemDiscountAmount.ToString());
            }
            else
            {
                View.SetNonSale();
            }
            Debugger.Log(string.Format("Faster miners offer: {0} ({1}) for {2} {3}", fasterMiners.Description, fasterMiners.Effect, price, currency));
        }

        protected override void Remove()
        {
            View.CloseClicked -= OnCloseClicked;
            View.PurchaseButtonClicked -= OnPurchaseClicked;
        }

        protected override void ClosePopupRequested()
        {
            OnCloseClicked();
        }

        private void OnCloseClicked()
        {
            CloseView(View);
        }

        private void OnPurchaseClicked()
        {
            BuyPowerupSignal.Dispatch(new BuyPowerupButtonClickSignalData
            {
                PowerupType = PowerupType.MinersSpeed,
                PowerupIcon = View.gameObject,
                PurchaseTriggerType = PurchaseTriggerType.MyIslands
            });
        }
    }
}
