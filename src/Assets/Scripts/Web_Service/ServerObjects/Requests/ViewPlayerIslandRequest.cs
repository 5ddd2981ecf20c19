/*
 * Player request naming another player; the constructor's playerSecretKey argument is stored in
 * the PlayerId field unchanged.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ViewPlayerIslandRequest : BasePlayerRequest
    {
        public string PlayerId;

        public ViewPlayerIslandRequest(string secretKey, string sessionToken, string businessToken, string playerSecretKey)
            : base(secretKey, sessionToken, businessToken)
        {
            PlayerId = playerSecretKey;
        }
    }
}
