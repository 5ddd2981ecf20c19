/*
 * Analytics event named Game_loaded, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class GameLoadedEvent : AbstractCloudAnalyticsEvent
    {
        public GameLoadedEvent() : base("Game_loaded")
        {
        }
    }
}
