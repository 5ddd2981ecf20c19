/*
 * Player request carrying a player code; the value is stored as given, with no format or null
 * check.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class GetPlayerByCodeRequest : BasePlayerRequest
	{
		public string PlayerCode;

		public GetPlayerByCodeRequest(string secretKey, string sessionToken, string businessToken, string playerCode) 
			: base(secretKey, sessionToken, businessToken)
		{
			PlayerCode = playerCode;
		}
	}
}
