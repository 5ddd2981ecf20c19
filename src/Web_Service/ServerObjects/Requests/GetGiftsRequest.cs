/*
 * Player request with no own fields; its constructor only forwards the three credentials to the
 * base.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace Web_Service.ServerObjects.Requests
{
	public class GetGiftsRequest : BasePlayerRequest
	{
		public GetGiftsRequest(string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
		{
		}
	}
}
