/*
 * Player request with no fields of its own; it only forwards the credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class GetLanguageRequest : BasePlayerRequest
	{
		public GetLanguageRequest(string secretKey, string sessionToken, string businessToken)
			: base(secretKey, sessionToken, businessToken)
		{
		}
	}
}
