/*
 * Holds the wheel's slot economy data and formats it for logs, writing NULL for a null array or a
 * null slot.
 */
using System;

public class WheelEconomyData
{
    public WheelEconomyDataSlot[] Slots;

    public override string ToString()
    {
        var slotString = String.Empty;

        if (Slots == null)
        {
            slotString = "NULL slot data";
        }
        else
        {
            for (var i = 0; i < Slots.Length; i++)
            {
                var str = i + ":";
                if (Slots[i] == null)
                {
                    str += "NULL";
                }
                else
                {
                    str += Slots[i].Type + "(" + Slots[i].Val + ")";
                }

                // Each entry gets a leading space, so a slot (X, 5) followed by a null slot gives
                // "[WheelEconomyData:  0:X(5) 1:NULL]".
                slotString += " " + str;
            }
        }

        return "[WheelEconomyData: " + slotString + "]";
    }
}

public class WheelEconomyDataSlot
{
    public int Id;
    public string Type;
    public int Val;
}
