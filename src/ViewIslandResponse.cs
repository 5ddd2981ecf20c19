/// <summary>
/// Reply when viewing an island, carrying rank points and the requested island's data.
/// </summary>
public class ViewIslandResponse : BaseServerResponse 
{
	public int PlayerRankPoints;

    public PlayerIsland WantedIsland;
}
