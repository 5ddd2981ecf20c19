/*
 * Player request carrying a revenge index as a string; the constructor stores it unchanged beside
 * the base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ViewRevengeIslandRequest : BasePlayerRequest
    {
        public string RevengeIndex;

        public ViewRevengeIslandRequest(string secretKey, string sessionToken, string businessToken, string revengeIndex)
            : base(secretKey, sessionToken, businessToken)
        {
            RevengeIndex = revengeIndex;
        }
    }
}
