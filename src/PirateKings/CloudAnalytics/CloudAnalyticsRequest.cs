/*
 * Request payload pairing one event with shared super properties, tagged with constant auth and
 * game identifier values. The super properties dictionary is kept by reference as passed in.
 */
using System.Collections.Generic;

namespace PirateKings.CloudAnalytics
{
    public class CloudAnalyticsRequest
    {
        private const string AUTH_VALUE = "YOUR_ANALYTICS_AUTH_VALUE";
        private const string GAME_ID = "PK";

        public CloudAnalyticsRequest(IDictionary<string, object> superProperties)
        {
            SuperProperties = superProperties;
        }
        
        public string Auth { get { return AUTH_VALUE; } }
        public string GameId { get { return GAME_ID; } }
        public AbstractCloudAnalyticsEvent Data { get; set; }
        public IDictionary<string, object> SuperProperties { get; private set; }
    }
}
