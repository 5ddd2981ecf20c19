
/*
 * Analytics event that only passes a fixed event name to its base class and adds nothing.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
	public class StartWaitingForPushNotificationRegistrationEvent : AbstractCloudAnalyticsEvent
	{
		public StartWaitingForPushNotificationRegistrationEvent() : base("Start_waiting_for_push_notification_registration")
		{
		}
	}
}
