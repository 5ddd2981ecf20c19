/// <summary>
/// Steal reply with island owners, cash amounts, the stolen total, an index and an id.
/// </summary>
public class StealResponse : BaseServerResponse 
{
	public SimplePlayer[] IslandIdentities;

    public int[] CashAmounts;

    public int StolenAmount;

    public byte TalviVoIndex;

    public string PublicID;
}
