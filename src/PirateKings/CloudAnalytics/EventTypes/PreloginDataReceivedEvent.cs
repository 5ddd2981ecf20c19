/*
 * Analytics event Prelogin_data_received, with an IsReceived flag property.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class PreloginDataReceivedEvent : AbstractCloudAnalyticsEvent
    {
        public PreloginDataReceivedEvent(bool isReceived) : base("Prelogin_data_received")
        {
            AddProperty("IsReceived", isReceived);
        }
    }
}
