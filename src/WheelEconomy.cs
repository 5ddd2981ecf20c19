/// <summary>
/// Holds one WheelSegmentEconomy per slot, indexed by slot id. The constructor places each data
/// slot at the index given by its own Id, not by its position in the data. It rejects ids outside 0
/// to count-1 and ids seen twice. Because there are exactly as many ids as slots, passing both
/// checks fills every index.
/// </summary>
public class WheelEconomy
{
	public WheelSegmentEconomy[] WheelSegmentEconomies;
	
	public WheelEconomy(WheelEconomyData economyData)
	{
		var numSlots = economyData.Slots.Length;
		WheelSegmentEconomies = new WheelSegmentEconomy[economyData.Slots.Length];
		for (int index = 0; index < numSlots; ++index)
		{
			var economy = economyData.Slots[index];
			var slotId = economy.Id;
			if (slotId < 0 || slotId >= numSlots)
			{
				throw new EconomySlotIdOutOfRangeException(slotId, numSlots);
			}
			
			if (WheelSegmentEconomies[slotId] != null)
			{
				throw new DuplicateEconomySlotException(slotId);
			}
			
			WheelSegmentEconomies[slotId] = new WheelSegmentEconomy(economy);
		}
	}

	public int SegmentCount
	{
		get { return WheelSegmentEconomies.Length; }
	}
	
	public WheelSegmentEconomy GetEconomyForSlot(int slotId)
	{
		return WheelSegmentEconomies[slotId];
	}
	
	public static bool IsIdentical(WheelEconomy left, WheelEconomy right)
	{
		if (left.SegmentCount != right.SegmentCount) return false;
		
		// The comparison goes index by index and includes each segment's slot id.
		for (int i = 0; i < left.SegmentCount; ++i)
		{
			if (!WheelSegmentEconomy.IsIdentical(left.WheelSegmentEconomies[i], right.WheelSegmentEconomies[i]))
			{
				return false;
			}
		}
		
		return true;
	}
	
	public int GetFirstDifferentSlot(WheelEconomy other)
	{
		// Returns 0 when the counts differ, when slot 0 is the first difference, and when nothing
		// differs, so a result of 0 alone does not signal a difference.
		if (WheelSegmentEconomies.Length != other.WheelSegmentEconomies.Length)
		{
			Debugger.Log("Can't compare wheel-economies with different slot counts.", Debugger.LogLevelType.Error);
			return 0;
		}
		
		for (int i = 0; i < WheelSegmentEconomies.Length; ++i)
		{
			var left = WheelSegmentEconomies[i];
			var right = other.WheelSegmentEconomies[i];

			// Only type and value are compared here, whereas IsIdentical also compares slot ids.
			if (left.EconomyType != right.EconomyType)
			{
				return i;
			}
			else if (left.Parameter1 != right.Parameter1)
			{
				return i;
			}
		}
		
		return 0;
	}
}
