/*
 * Player request with no own fields; the constructor only forwards the three credentials.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

public class GetFriendRequests : BasePlayerRequest
{
	public GetFriendRequests(string secretKey, string sessionToken, string businessToken)
		: base(secretKey, sessionToken, businessToken)
	{
	}
}
