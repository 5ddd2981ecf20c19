using System;

/// <summary>
/// The player's resources and status as sent by the server.
/// </summary>
[Serializable]
public class Player
{
    public int Cash;
    public int Spins;
    public int TotalSpins;
    public int Shields;
    public int RankPoints;
    // cash king is a SimplePlayer (with ID and name) so they know where to visit when clicking on the crown
    public SimplePlayer TalviVo;
    public int TalviVoCash;
    // when asking for a fresh player status, the CacheIndex doesn't send back new players...
    public int CacheIndex;
    public bool HasNewGifts;
    public bool HasNewFriendRequest;

    public override string ToString()
    {
        // Format indexes are out of order on purpose to match the argument order: Spins is {1} and
        // Cash is {0}.
        return string.Format("Spins: {1} Cash: {0} Shields: {2} ", this.Cash, this.Spins, this.Shields);
    }
}
