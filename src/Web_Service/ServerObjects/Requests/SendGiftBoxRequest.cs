/*
 * Player request sending one gift box id to a list of players.
 */
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using Web_Service.ServerObjects.DataObjects;

namespace Web_Service.ServerObjects.Requests
{
	public class SendGiftBoxRequest : BasePlayerRequest
	{
		public string GiftBoxId;
		public List<GiftPlayer> Players;

		/// <summary>
		/// The gift box and players come before the credentials; the list reference is kept, so
		/// later changes to that list show here.
		/// </summary>
		public SendGiftBoxRequest(string giftBoxId, List<GiftPlayer> players, string secretKey, string sessionToken, string businessToken) : base(secretKey, sessionToken, businessToken)
		{
			GiftBoxId = giftBoxId;
			Players = players;
		}
	}
}
