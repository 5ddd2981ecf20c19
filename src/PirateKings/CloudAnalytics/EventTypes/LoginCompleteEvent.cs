/*
 * Analytics event Login_complete, recording the success flag under LoginDidSucceed.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoginCompleteEvent : AbstractCloudAnalyticsEvent
    {
        public LoginCompleteEvent(bool loginDidSucceed, string secretKey) : base("Login_complete")
        {
            AddProperty("LoginDidSucceed", loginDidSucceed);
        }
    }
}
