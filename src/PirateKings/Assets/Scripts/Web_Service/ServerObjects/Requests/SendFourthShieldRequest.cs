/*
 * Player request naming a friend; the first argument is the friend's key, stored in PlayerId, not
 * the caller's key.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class SendFourthShieldRequest : BasePlayerRequest
	{
		public SendFourthShieldRequest(string friendSecretKey, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
		{
			PlayerId = friendSecretKey;
			// FBID is always empty here, and its private setter stops callers from filling it.
			FBID = string.Empty;
		}
		public string FBID { get; private set; }
		public string PlayerId { get; private set; }
	}
}
