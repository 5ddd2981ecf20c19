/*
 * Two request bodies for attacks, each adding the attacked item type to the base credentials. One
 * targets a player, and the other targets a revenge entry by an index sent as a string.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class AttackFriendRequest : BasePlayerRequest
    {
        public string PlayerId;
        public string ItemType;

        public AttackFriendRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey, string itemType)
        : base(secretKey, sessionToken, businessToken)
        {
            // The friend's secret key is sent in the PlayerId field.
            PlayerId = friendSecretKey;
            ItemType = itemType;
        }
    }

    internal class AttackRevengeRequest : BasePlayerRequest
    {
        public string RevengeIndex;
        public string ItemType;
        public AttackRevengeRequest(string secretKey, string sessionToken, string businessToken, string revengeIndex, string itemType)
            : base(secretKey, sessionToken, businessToken)
        {
            RevengeIndex = revengeIndex;
            ItemType = itemType;
        }
    }
}
