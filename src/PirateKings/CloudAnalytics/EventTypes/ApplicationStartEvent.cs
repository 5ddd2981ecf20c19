/*
 * Analytics event named Application_Start, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
	public class ApplicationStartEvent : AbstractCloudAnalyticsEvent
	{
		public ApplicationStartEvent() : base("Application_Start")
	    {
	    }
	}
}
