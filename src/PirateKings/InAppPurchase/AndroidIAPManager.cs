/*
 * Bridges the billing service and the server. Initialize rebuilds ShopProductsDic from the
 * products the service returns for the keys of _premiumItems. BuyItem runs a store purchase and
 * then a server validation, and every path ends in ReportPurchaseResponse.
 */
using System.Collections.Generic;
using Billing;
using MideRel;

namespace PirateKings.InAppPurchase
{
    /// <summary>
    /// Google Play bridge: lists the premium items through the billing service and sends a paid
    /// purchase's receipt to the server for validation; a cancelled purchase is reported as such
    /// without reaching the server.
    /// </summary>
    public class AndroidIAPManager : IAPManagerBase
    {
        public AndroidIAPManager(Dictionary<string, PremiumItem> premiumItems) : base(premiumItems) { }

        public override void Initialize()
        {
            // Cleared first so that a repeated Initialize drops products the service no longer
            // returns.
            ShopProductsDic.Clear();
            foreach (BillingProduct product in BillingService.QueryProducts(_premiumItems.Keys))
            {
                ShopProductsDic[product.ProductId] = new ShopProduct
                {
                    ID = product.ProductId,
                    FormattedPrice = product.FormattedPrice,
                    CurrencyCode = product.CurrencyCode
                };
            }
            // Follows the service's availability, not the product count, so IsInit can be true
            // with no products listed.
            IsInit = BillingService.IsAvailable;
            Debugger.Log(string.Format("Billing ready with {0} products", ShopProductsDic.Count));
        }

        public override void BuyItem(string itemId, InAppType type, PurchaseTriggerType purchaseTrigger, string purchaseTriggerData, string inAppItemTypeAmount)
        {
            BillingService.Purchase(itemId, purchase =>
            {
                if (!purchase.Paid)
                {
                    Debugger.Log("Store: purchase of " + itemId + " cancelled");
                    // Built here with the item id and type, so listeners get the same fields they
                    // would from the server path.
                    ReportPurchaseResponse(new InAppPurchaseResponse
                    {
                        ErrorCode = ErrorCodeType.PurchaseCancelled,
                        Result = "cancelled",
                        PremiumItemId = itemId,
                        PurchaseType = type
                    });
                    return;
                }

                // The receipt and signature go to the server together with the item id, and the
                // reply arrives in the callback below.
                JellyServiceLocator.CkmClient.HandleGoogleStorePurchase(itemId, purchase.Receipt, purchase.Signature, response =>
                {
                    if (response != null)
                    {
                        response.PurchaseType = type;
                        // The server's own item id is kept when present, while the purchase type
                        // always comes from this call. A null reply is still reported, as null.
                        if (string.IsNullOrEmpty(response.PremiumItemId))
                        {
                            response.PremiumItemId = itemId;
                        }
                    }
                    Debugger.Log("Store: server validation of " + itemId + ": " + (response == null ? "no answer" : response.ErrorCode.ToString()));
                    ReportPurchaseResponse(response);
                });
            });
        }
    }
}
