/*
 * Player request with no own fields; the constructor only forwards the three credentials to the
 * base.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class PowerupsDataRequest : BasePlayerRequest
    {
    	public PowerupsDataRequest(string secretKey, string sessionToken, string businessToken)
			: base(secretKey, sessionToken, businessToken)
		{
		}
	}
}
