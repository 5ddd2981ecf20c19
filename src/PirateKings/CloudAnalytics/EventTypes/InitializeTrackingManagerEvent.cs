/*
 * Analytics event named Initialize_Tracking_Manager, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class InitializeTrackingManagerEvent : AbstractCloudAnalyticsEvent
    {
        public InitializeTrackingManagerEvent() : base("Initialize_Tracking_Manager")
        {
        }
    }
}
