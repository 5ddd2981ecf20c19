namespace PirateKings.Assets.Scripts.Framework.Views.Leaderboard
{
    /// <summary>
    /// The leaderboard list shown. Friends and Global are tab 0 and tab 1; None means closed.
    /// </summary>
    public enum LeaderBoardType
    {
        Friends = 0,
        Global = 1,
        None = 2,
    }
}
