
/*
 * Analytics event that only passes a fixed name to its base class.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
	public class StartFbInitEvent : AbstractCloudAnalyticsEvent
	{
		public StartFbInitEvent() : base("Start_FB_Init")
		{
		}
	}
}
