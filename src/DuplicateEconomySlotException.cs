/*
 * Exception whose message names a slot id that occurs twice in economy data.
 */
using System;

public class DuplicateEconomySlotException : Exception
{
	public DuplicateEconomySlotException(int slotId) : base(ComposeMessage(slotId))
	{
	}
	
	private static string ComposeMessage(int slotId)
	{
		return "Duplicate economy slot: "+slotId;
	}
}
