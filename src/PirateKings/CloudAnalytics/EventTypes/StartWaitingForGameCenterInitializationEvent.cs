
/*
 * Analytics event that only passes a fixed event name to its base class.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
	public class StartWaitingForGameCenterInitializationEvent : AbstractCloudAnalyticsEvent
	{
		public StartWaitingForGameCenterInitializationEvent() : base("Start_waiting_for_GameCenter_initialization")
		{
		}
	}
}
