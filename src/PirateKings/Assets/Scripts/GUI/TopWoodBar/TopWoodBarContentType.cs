namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// The panels the top wood bar can host.
    /// </summary>
    public enum TopWoodBarContentType
    {
        Leaderboard,
        Gifting,
        PremiumStore,
        FriendsConnect,
        Attack,
        Steal,
    }
}
