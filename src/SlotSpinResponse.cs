/// <summary>
/// Result of a slot spin: the amount won, token and free-spin counts, and the outcome.
/// </summary>
public class SlotSpinResponse : BaseServerResponse 
{
	public int WonAmount;
    public int SlotSpinTokens;
    public int FreeSlotSpinsCount;
    public SlotMachineResultType Result;
}
