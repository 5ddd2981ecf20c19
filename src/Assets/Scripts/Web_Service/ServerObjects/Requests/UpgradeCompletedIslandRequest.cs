/*
 * Player request carrying an island index as a byte, 0 to 255; the field name starts lowercase,
 * unlike sibling request fields.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class UpgradeCompletedIslandRequest : BasePlayerRequest
    {
        public byte islandIndex;

        public UpgradeCompletedIslandRequest(string secretKey, string sessionToken, string businessToken, byte islandIndex)
            : base(secretKey, sessionToken, businessToken)
        {
            this.islandIndex = islandIndex;
        }
    }
}
