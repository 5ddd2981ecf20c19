/*
 * Immutable description of what one wheel slot awards: a slot id, a reward type and an integer
 * value. It is built either directly or from a data slot whose type string is mapped to the enum
 * without regard to case. It derives the segment's display label from the type and value,
 * shortening cash amounts to K and M forms.
 */
using System;

public class WheelSegmentEconomy
{
	public readonly int             SlotId;
	public readonly WheelEconomyType EconomyType;
	public readonly int             Parameter1;
	
	public WheelSegmentEconomy(WheelEconomyDataSlot economyData) :
		this(economyData.Id, GetEconomyTypeFromString(economyData.Type), economyData.Val)
	{
		
	}
	
	public WheelSegmentEconomy(int slotId, WheelEconomyType economyType, int param1)
	{
		SlotId = slotId;
		EconomyType = economyType;
		Parameter1 = param1;
	}

	public string LabelText
	{
		get		
		{
			return GetLabelTextForEconomyType(EconomyType, Parameter1);
		}
	}

	public static bool IsIdentical(WheelSegmentEconomy left, WheelSegmentEconomy right)
	{
		if (left.SlotId != right.SlotId) return false;
		if (left.EconomyType != right.EconomyType) return false;
		if (left.Parameter1 != right.Parameter1) return false;
		
		return true;
	}

	public override string ToString()
	{
		return string.Format("[WheelSegmentEconomy {0}: {1}({2})]", SlotId, EconomyType, Parameter1);
	}
	
	private static WheelEconomyType GetEconomyTypeFromString(string economyType)
	{
		// Type strings not listed here fall back to Cash instead of failing.
		switch (economyType.ToLower())
		{
		case "attack":
			return WheelEconomyType.Attack;
		case "spins":
			return WheelEconomyType.Spins;
		case "shield":
			return WheelEconomyType.Shield;
		case "steal":
			return WheelEconomyType.Steal;
		case "cash":
			return WheelEconomyType.Cash;
		default:
			return WheelEconomyType.Cash;
		}
	}
	
	private static string GetLabelTextForEconomyType(WheelEconomyType economyType, int parameter1)
	{
		switch (economyType)
		{
		case WheelEconomyType.Attack:
			return PirateKingStrings.WheelLabels.AttackLabel;
		case WheelEconomyType.Steal:
			return PirateKingStrings.WheelLabels.StealLabel;
		case WheelEconomyType.Shield:
			return PirateKingStrings.WheelLabels.DefendLabel;
		case WheelEconomyType.Spins:
			return PirateKingStrings.WheelLabels.SpinsLabel;
		case WheelEconomyType.Cash:
			// Below 10000 the full amount is shown with the current culture's group separator; for
			// example, 9500 shows as 9,500.
			if(parameter1 < 10000)
				return parameter1.ToString("#,##0");
			else if (parameter1 < 1000000)
			{
				// Example: 12345 becomes 12.345, which ##.# shows as 12.3K; 15000 shows as 15K
				// with no trailing point.
				float result = (parameter1/1000f);
				return result.ToString("##.#") + "K";
			}
			else
			{
				// Example: 1500000 becomes 1.5, shown as 1.5M.
				float result = (parameter1/1000000f);
				return result.ToString("##.#") + "M";
			}
		default:
			// Reached only for enum values not listed above.
			throw new Exception("Unable to calculate value of wheel segment label to display for segment of type "+economyType+" and value "+parameter1);
		}
	}	
}
