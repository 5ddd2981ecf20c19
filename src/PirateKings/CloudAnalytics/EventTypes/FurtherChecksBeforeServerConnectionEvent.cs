/*
 * Analytics event named Further_checks_before_server_connection, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class FurtherChecksBeforeServerConnectionEvent : AbstractCloudAnalyticsEvent
    {
        public FurtherChecksBeforeServerConnectionEvent() : base("Further_checks_before_server_connection")
        {
        }
    }
}
