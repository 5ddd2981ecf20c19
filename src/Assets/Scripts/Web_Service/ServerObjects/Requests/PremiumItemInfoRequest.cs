/*
 * Player request carrying one item id, stored unchanged alongside the base credentials; no check
 * is made on the value.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class PremiumItemInfoRequest : BasePlayerRequest
    {
        public string ItemId;

        public PremiumItemInfoRequest(string secretKey, string sessionToken, string businessToken, string itemId)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemId = itemId;
        }
    }
}
