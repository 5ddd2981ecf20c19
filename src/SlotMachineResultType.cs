/// <summary>
/// The outcome of a slot machine spin: no win, or one of the eight winning lines.
/// </summary>
public enum SlotMachineResultType
{
    None = 0,
    Win1,
    Win2,
    Win3,
    Win4,
    Win5,
    Win6,
    Win7,
    Win8,
}
