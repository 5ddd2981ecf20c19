/*
 * Player request carrying one premium item id, stored unchanged alongside the three credentials
 * that the constructor hands to the base request.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class FBPremiumInitRequest : BasePlayerRequest
    {
        public string PremiumItemId;

        public FBPremiumInitRequest(string secretKey, string sessionToken, string businessToken, string premiumItemId)
            : base(secretKey, sessionToken, businessToken)
        {
            PremiumItemId = premiumItemId;
        }
    }
}
