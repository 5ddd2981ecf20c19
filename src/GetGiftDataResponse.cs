/*
 * Response with gift boxes and the players already sent a gift; ToString appends both lists to the
 * base dump.
 */
using System.Collections.Generic;
using System.Text;
using MideRel.Extensions;
using Web_Service.ServerObjects.DataObjects;

public class GetGiftDataResponse : BaseServerResponse
{
	public List<GiftBoxData> GiftBoxes;
	public List<GiftPlayer> AlreadySentGiftTo;

	/// <summary>
	/// The base dump comes first, then this type's sections; each list section is written only when
	/// the extension reports it non-empty, one ToStringNullOk line per item.
	/// </summary>
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		builder.AppendLine("GetGiftDataResponse:");

		if (!GiftBoxes.IsNullOrEmpty())
		{
			builder.AppendLine("GiftBoxes:");
			foreach (var giftBox in GiftBoxes)
			{
				builder.AppendLine(giftBox.ToStringNullOk());
			}
		}
		
		if (!AlreadySentGiftTo.IsNullOrEmpty())
		{
			builder.AppendLine("GiftPlayer:");
			foreach (var giftPlayer in AlreadySentGiftTo)
			{
				builder.AppendLine(giftPlayer.ToStringNullOk());
			}
		}

		return base.ToString() + builder;
	}
}
