/*
 * Analytics event named Login_to_Facebook, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoginToFacebookEvent : AbstractCloudAnalyticsEvent
    {
        public LoginToFacebookEvent() : base("Login_to_Facebook")
        {
        }
    }
}
