/// <summary>
/// Gathers a player's counters: attack and defence outcomes as two AttackStatistics, plus totals
/// for stealing, slot spins and chests; only GlobalCashSum is a long.
/// </summary>
public class Statistics
{
    public AttackStatistics Attacks;

    public AttackStatistics Defends;

    public int FriendsAttackedAmount;

    public int DamageCausedSum;

    public int TimesStolen;

    public int FoundTalviVo;

	public int CashStolenSum;
		
	public int TimesStolenFrom;
		
	public int CashStolenFromSum;

	public int TimesAlmostStolenFrom;
		
	public int CashFromSlotSum;
		
	public int TotalSlotSpins;
		
	public int CashFromChestSum;
		
	public int TimesChestUnlocked;

    public long GlobalCashSum;
}
