using System;
using System.Collections.Generic;

namespace PirateKings.InAppPurchase
{
    /// <summary>
    /// The game's bridge to a platform store: loads the products of the premium items, buys them and
    /// reports the server's validation of each purchase.
    /// </summary>
    public abstract class IAPManagerBase
    {
        protected readonly Dictionary<string, PremiumItem> _premiumItems;

        protected IAPManagerBase(Dictionary<string, PremiumItem> premiumItems)
        {
            _premiumItems = premiumItems ?? new Dictionary<string, PremiumItem>();
            ShopProductsDic = new Dictionary<string, ShopProduct>();
        }

        public event Action<InAppPurchaseResponse> OnReceivedPurchaseResponse;

        public bool IsInit { get; protected set; }

        public Dictionary<string, ShopProduct> ShopProductsDic { get; private set; }

        public abstract void Initialize();

        public abstract void BuyItem(string itemId, InAppType type, PurchaseTriggerType purchaseTrigger, string purchaseTriggerData, string inAppItemTypeAmount);

        public void ClearEventListeners()
        {
            OnReceivedPurchaseResponse = null;
        }

        protected void ReportPurchaseResponse(InAppPurchaseResponse response)
        {
            if (OnReceivedPurchaseResponse != null)
            {
                OnReceivedPurchaseResponse(response);
            }
        }
    }
}
