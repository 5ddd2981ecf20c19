/// <summary>
/// Reply to claiming a video bonus: remaining bonuses, the prize, the provider and counters.
/// </summary>
public class VideoBonusClaimResponse:BaseServerResponse 
{
	public byte RemainingVideoBonuses;
	public ChestPrizeResponse Prize;
	public string AdProvider;
    public int TotalVideosWatched;
    public int PlacementType;
}
