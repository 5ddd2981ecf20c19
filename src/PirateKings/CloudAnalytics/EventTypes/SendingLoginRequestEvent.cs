/*
 * Analytics event named Sending_login_request, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
	public class SendingLoginRequestEvent : AbstractCloudAnalyticsEvent
	{
		public SendingLoginRequestEvent() : base("Sending_login_request")
		{
		}
	}
}
