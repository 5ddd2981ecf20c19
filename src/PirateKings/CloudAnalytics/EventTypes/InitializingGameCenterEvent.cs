/*
 * Analytics event named Initializing_Game_Center, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class InitializingGameCenterEvent : AbstractCloudAnalyticsEvent
    {
        public InitializingGameCenterEvent() : base("Initializing_Game_Center")
        {
        }
    }
}
