/*
 * Player request carrying a gift id; the gift id comes before the three credentials in the
 * constructor.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class ClaimGiftRequest : BasePlayerRequest
	{
		public string GiftId;

		public ClaimGiftRequest(string giftId, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
		{
			this.GiftId = giftId;
		}
	}
}
