/// <summary>
/// Holds a player's two ranks, one among friends and one global, both 0 until set.
/// </summary>
public class LeaderboardPosition
{
    public LeaderboardPosition()
    {
    }

    public int FriendsPosition { get; set; }

    public int GlobalPosition { get; set; }
}
