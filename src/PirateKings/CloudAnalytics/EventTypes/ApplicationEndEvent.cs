/*
 * Analytics event named Application_End, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class ApplicationEndEvent : AbstractCloudAnalyticsEvent
    {
        public ApplicationEndEvent() : base("Application_End")
        {
        }
    }
}
