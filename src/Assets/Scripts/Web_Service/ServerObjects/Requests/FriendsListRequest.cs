/*
 * Player request carrying an array of friend ids; the constructor keeps the array reference as
 * passed, including null or empty.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class FriendsListRequest : BasePlayerRequest
    {
        public string[] FriendFBIDs;

        public FriendsListRequest(string secretKey, string sessionToken, string businessToken, string[] friendFbiDs)
            : base(secretKey, sessionToken, businessToken)
        {
            FriendFBIDs = friendFbiDs;
        }
    }
}
