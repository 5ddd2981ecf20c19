/*
 * Player request naming the player to remove; friendSecretKey is stored in PlayerId unchanged.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Web_Service.ServerObjects.Requests
{
	public class RemovePlayerRequest : BasePlayerRequest
	{
		public string PlayerId;

		public RemovePlayerRequest(string secretKey, string sessionToken, string businessToken, string friendSecretKey)
			: base(secretKey, sessionToken, businessToken)
		{
			PlayerId = friendSecretKey;
		}
	}
}
