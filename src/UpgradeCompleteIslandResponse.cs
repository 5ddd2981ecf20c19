/// <summary>
/// Reply to upgrading a completed island, carrying the bucket's current cash amount.
/// </summary>
public class UpgradeCompleteIslandResponse : BaseServerResponse 
{
	public int CurrentBucketCashAmount;
}
