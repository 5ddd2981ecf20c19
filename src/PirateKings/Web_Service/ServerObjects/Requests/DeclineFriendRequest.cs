/*
 * Player request naming the friend to decline; the friendSecretKey argument is stored in PlayerId
 * unchanged.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Web_Service.ServerObjects.Requests
{
	public class DeclineFriendRequest : BasePlayerRequest
	{
		public string PlayerId;

		public DeclineFriendRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey)
			: base(secretKey, sessionToken, businessToken)
		{
			PlayerId = friendSecretKey;
		}
	}
}
