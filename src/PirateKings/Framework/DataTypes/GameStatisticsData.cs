namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// The statistics popup's data: the player's statistics to show.
    /// </summary>
    public class GameStatisticsData : PopupData
    {
        public Statistics GameStatistics { get; private set; }

        public GameStatisticsData(Statistics gameStatistics)
        {
            GameStatistics = gameStatistics;
        }
    }
}
