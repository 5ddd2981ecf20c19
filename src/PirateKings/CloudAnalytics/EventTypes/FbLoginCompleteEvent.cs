/*
 * Analytics event reporting the login result under FbLoginSucceed; an Error property is added only
 * when the error text is non-empty.
 */
using System;

namespace PirateKings.CloudAnalytics.EventTypes
{
    public class FbLoginCompleteEvent : AbstractCloudAnalyticsEvent
    {
        public FbLoginCompleteEvent(bool fbLoginSucceed, String error) : base("FB_login_complete")
        {
            AddProperty("FbLoginSucceed", fbLoginSucceed);
            if (!String.IsNullOrEmpty(error))
            {
                AddProperty("Error", error);
            }
        }
    }
}
