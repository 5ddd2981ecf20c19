/*
 * Friends-list request that adds a steal index; the base constructor already stores the friend
 * ids.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class StealRequest : FriendsListRequest
    {
        /// <summary>
        /// A byte, so the index ranges from 0 to 255.
        /// </summary>
        public byte StealIndex;

        public StealRequest(string secretKey, string sessionToken, string businessToken, byte stealIndex,
            string[] friendFbiDs)
            : base(secretKey, sessionToken, businessToken, friendFbiDs)
        {
            StealIndex = stealIndex;
            FriendFBIDs = friendFbiDs;
        }
    }
}
