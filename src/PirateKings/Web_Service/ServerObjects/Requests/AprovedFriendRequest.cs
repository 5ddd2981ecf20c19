/*
 * Request body naming an approved friend: the friend's secret key goes out in the PlayerId field,
 * alongside the base credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Web_Service.ServerObjects.Requests
{
    public class AprovedFriendRequest : BasePlayerRequest
    {
        public string PlayerId;
        
        public AprovedFriendRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey)
        : base(secretKey, sessionToken, businessToken)
        {
            PlayerId = friendSecretKey;
        }
    }
}
