/// <summary>
/// One chest the player received, as reported to analytics: the prize, the chest and, for an
/// avatar prize, the avatar and the pirate credits it gave.
/// </summary>
public class RecivedChest
{
    public AnalyticsManager.PrizeType PrizeType;
    public int? PrizeAmount;
    public int ChestID;
    public string ChestType;
    public int? ChestPrice;
    public AnalyticsManager.ChestTrigger ChestTrigger;
    public string AvatarName;
    public bool IsAvatarDuplicate;
    public int AvatarCreditsGained;
    public int AvatarCreditsClaimed;
    public int TotalAvatarCredits;
}
