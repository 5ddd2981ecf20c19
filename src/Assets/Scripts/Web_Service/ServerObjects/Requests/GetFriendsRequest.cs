/*
 * Player request carrying one timestamp; the constructor's unixTimeStamp argument is stored in
 * EpochTimeStamp as given, with no conversion.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class GetFriendsRequest : BasePlayerRequest
    {
        public long EpochTimeStamp;

        public GetFriendsRequest(string secretKey, string sessionToken, string businessToken, long unixTimeStamp)
            : base(secretKey, sessionToken, businessToken)
        {
            EpochTimeStamp = unixTimeStamp;
        }
    }
}
