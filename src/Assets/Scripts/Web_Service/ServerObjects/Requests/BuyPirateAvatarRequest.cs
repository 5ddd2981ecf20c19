/*
 * Request body that carries only the three base credentials and has no fields of its own.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class BuyPirateAvatarRequest : BasePlayerRequest
    {
        public BuyPirateAvatarRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
