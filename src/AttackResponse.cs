/// <summary>
/// Attack outcome: gold gained, the result, the victim's updated island and an id.
/// </summary>
public class AttackResponse : BaseServerResponse 
{
    public int GoldGained;
    public AttackResult Result;
    public PlayerIsland UpdatedVictimIsland;
	public string PublicID;
}
