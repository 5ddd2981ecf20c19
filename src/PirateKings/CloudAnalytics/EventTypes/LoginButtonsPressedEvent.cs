/*
 * Analytics event Login_Buttons_Pressed, recording which button was used, as the enum name Fb or
 * Play, under LoginType.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoginButtonsPressedEvent : AbstractCloudAnalyticsEvent
    {
        public enum LoginEnumType
        {
            Fb,
            Play
        }
        public LoginButtonsPressedEvent(LoginEnumType loginEnumType) : base("Login_Buttons_Pressed")
        {
            AddProperty("LoginType", loginEnumType.ToString());
        }
    }
}
