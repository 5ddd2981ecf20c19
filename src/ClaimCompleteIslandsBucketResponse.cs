/// <summary>
/// Reports the amount claimed from the bucket and the bucket's new amount.
/// </summary>
public class ClaimCompleteIslandsBucketResponse:BaseServerResponse
{
	public int ClaimAmount;
	public int NewBucketAmount;
}
