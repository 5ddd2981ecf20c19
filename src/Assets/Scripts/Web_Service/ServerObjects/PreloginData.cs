/*
 * Settings for error reporting, trace logging and several client feature switches, with no
 * behavior of their own. The field initializers supply the values that hold whenever nothing
 * assigns the fields.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class PreloginData
    {
        /// <summary>
        /// Severities are ordered by byte value from Log 0 to None 4, so a threshold can be
        /// compared numerically.
        /// </summary>
        public enum LogLevelType : byte
        {
            Log = 0,
            Warn = 1,
            Error = 2,
            Exception = 3,
            None = 4
        }

        // Error Reporting

        public string LogURL = "https://sqs.eu-west-1.amazonaws.com/000000000000/LoggingQueueProd";
        public string GameId = "pk";
        public LogLevelType LogLevel = LogLevelType.Error;
        public int MaxLogMessageLength = 10000;
        /// <summary>
        /// Every entry is written in lower case; new phrases keep that form to match the existing
        /// entries.
        /// </summary>
        public string[] IgnoredLogPhrases = new[] { "host not found", "profiler", "couldn't connect to host",
            "coroutine couldn't be started", "service_not_available", "a file of the same name is already loaded",
            "java.io.filenotfoundexception: http://cdn-host.example", "unable to resolve host","java.io.filenotfoundexception: https://graph.facebook.com", "an invalid object handle was used",
            "illegal json sequence", "doctype html public", "got friend atlas, is null: false", "no media source in appsflyer attribution"};
        public int TraceLogSize = 500;
        public LogLevelType TraceLogUnityLogLevel = LogLevelType.Exception;

        // Data

        public string OverrideConnectionString;
        /// <summary>
        /// Paired with OverrideConnectionString, since the string alone does not say whether it
        /// applies.
        /// </summary>
        public bool UseOverrideConnectionString;

        /* Used to support the old error report system - needed when server doesn't support the new one. */
        public bool UseOldErrorReporting;

        /// <summary>
        /// JsonIgnore keeps this out of Newtonsoft JSON in both directions, so only client code can
        /// set it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsDefaultValues { get; set; }

        public bool TraceLogSendOnException;
        public bool DontSendFacebookIdsToServer;

        public bool GoogleAnalyticsWebGL;
        public bool RequestPublishPermissionsOnIos9;

        /// <summary>
        /// Language support uses a global switch plus one flag per platform, and all of them start
        /// false.
        /// </summary>
        public bool LangGlobalFeatureOn = false;
        public bool LangIOSFeatureOn = false;
        public bool LangAndroidFeatureOn = false;
        public bool LangWebFeatureOn = false;

        public bool IsFriendsPermissionMandatory;
        public bool CloudAnalyticsOn;

        public float FacebookAPITimeout = 30.0f;

        public string FacebookBragURL = "https://apps.facebook.com/YOUR_APP_NAMESPACE";

        public bool IsBestHttpEnabled = true;
        public int LocalCacheTime = 5; // In hours
    }
}
