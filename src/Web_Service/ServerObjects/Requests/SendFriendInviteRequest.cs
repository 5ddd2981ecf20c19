/*
 * Player request naming the invitee; the inviteeSecretKey argument is stored in PlayerId
 * unchanged.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace Web_Service.ServerObjects.Requests
{
	public class SendFriendInviteRequest : BasePlayerRequest
	{
		public string PlayerId;

		public SendFriendInviteRequest(string secretKey, string sessionToken, string businessToken, string inviteeSecretKey) : base(secretKey, sessionToken, businessToken)
		{
			PlayerId = inviteeSecretKey;
		}
	}
}
