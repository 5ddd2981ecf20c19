/*
 * Response with a list of gifts; ToString appends a gifts section after the base dump, written
 * only when the extension reports the list non-empty, one ToStringNullOk line per gift.
 */
using System.Collections.Generic;
using System.Text;
using MideRel.Extensions;
using Web_Service.ServerObjects.DataObjects;

namespace Web_Service.ServerObjects.Responses
{
	public class GetGiftsResponse : BaseServerResponse
	{
		public List<GiftData> Gifts;

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("GetGiftsResponse:");

			if (!Gifts.IsNullOrEmpty())
			{
				builder.AppendLine("Gifts:");
				foreach (var gift in Gifts)
				{
					builder.AppendLine(gift.ToStringNullOk());
				}
			}
			return base.ToString() + builder;
		}
	}
}
