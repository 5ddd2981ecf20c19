/*
 * Exception reporting a slot id outside the valid range, with the id and the exclusive upper
 * bound.
 */
using System;

public class EconomySlotIdOutOfRangeException : Exception
{
	public EconomySlotIdOutOfRangeException(int slotId, int slotCount) :
		base(ComposeMessage(slotId, slotCount))
	{
	}
	
	private static string ComposeMessage(int slotId, int slotCount)
	{
		return "Economy slot id "+slotId+" is out of range: 0 <= Id < "+slotCount;
	}
}
