/*
 * Analytics event Game_Conflict, recording the chosen GameConflictType by its enum name, such as
 * StartNewGame, under ConflictType.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class GameConflictEvent : AbstractCloudAnalyticsEvent
    {
        public enum GameConflictType
        {
            ContinueSavedGame,
            StartNewGame
        }

        public GameConflictEvent(GameConflictType gameConflictType) : base("Game_Conflict")
        {
            AddProperty("ConflictType", gameConflictType.ToString());
        }
    }
}
