/// <summary>
/// Another player as the server shows him: identity, avatar and standing.
/// </summary>
public class SimplePlayer
{
    /// <summary>
    /// How the player is related to the local one.
    /// </summary>
    public enum SimplePlayerType
    {
        Random,
        Friend,
        Revenge,
        Invite,
        Me,
    }

    public string Name;
    /// <summary>The Facebook id; 0 when the player has none.</summary>
    public long FBID;
    public string SecretKey;
    public string PublicId;
    public SimplePlayerType PlayerType;
    public string PirateAvatar;
    /// <summary>The index of the player's classic avatar picture.</summary>
    public byte Avatar;
    public int RankPoints;
    public int IslandLevel;
    public byte Flag;

    public override string ToString()
    {
        return string.Format("SimplePlayer({0}, FBID: {1}, {2})", Name, FBID, PlayerType);
    }
}
