/*
 * Player request that adds a purchase id to the base credentials; the constructor stores the value
 * as given, without checks.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class FBPremiumStatusRequest : BasePlayerRequest
    {
        public string PurchaseId;

        public FBPremiumStatusRequest(string secretKey, string sessionToken, string businessToken, string purchaseId)
            : base(secretKey, sessionToken, businessToken)
        {
            PurchaseId = purchaseId;
        }
    }
}
