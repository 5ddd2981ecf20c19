/*
 * Player request that adds no fields; its constructor only forwards the three credentials to the
 * base request.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetAvailablePirateAvatarsListRequest : BasePlayerRequest
    {
        public GetAvailablePirateAvatarsListRequest(string secretKey, string sessionToken, string businessToken)
            : base(secretKey, sessionToken, businessToken)
        {
        }
    }
}
