/*
 * Request body for an app-store purchase: the three credentials from BasePlayerRequest plus the
 * item id and the store transaction id.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class AppStorePurchaseRequest : BasePlayerRequest
    {
        public string ItemId;
        public string TransactionId;

        public AppStorePurchaseRequest(string secretKey, string sessionToken, string businessToken, string itemId, string transactionId)
            : base(secretKey, sessionToken, businessToken)
        {
            this.ItemId = itemId;
            this.TransactionId = transactionId;
        }
    }
}
