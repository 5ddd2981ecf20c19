/*
 * Response echoing a gift id; ToString appends it after the base dump, which already ends with a
 * newline.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using System;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
	public class ClaimGiftResponse : BaseServerResponse
	{
		public string GiftId;

		public override string ToString()
		{
			return base.ToString() + String.Format("ClaimGiftResponse:\nGiftId = {0}", this.GiftId);
		}
	}
}
