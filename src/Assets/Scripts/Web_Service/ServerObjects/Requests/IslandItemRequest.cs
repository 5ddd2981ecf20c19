/*
 * Player request carrying an item type as a free string; the constructor stores it unchanged, so
 * any value, including null, is accepted.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class IslandItemRequest : BasePlayerRequest
    {
        public string ItemType;

        public IslandItemRequest(string secretKey, string sessionToken, string businessToken, string itemType)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemType = itemType;
        }
    }
}
