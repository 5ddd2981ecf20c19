/*
 * Forwards Unity log messages to a remote error-report endpoint configured from prelogin data.
 * InitLogger stores the endpoint, level thresholds, ignored phrases and length limit, and it
 * registers one of two log callbacks the first time it gets that far. The main callback filters
 * each message with ShouldSendErrorReport, truncates it, and wraps it with device and build
 * details in an ErrorReport. It posts that report through SQSSender on a coroutine, then mirrors
 * the message to the trace log. CoroutineService must be injected before the first reportable log
 * arrives.
 */
using System;
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.Services;
using PirateKingsConfigurationEditor;
using UnityEngine;

public class ErrorReportingManager
{
    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    /// <summary>
    /// Payload posted for one log message. Platform, OS and build version are read at construction.
    /// </summary>
    class ErrorReport
    {
        /// <summary>
        /// Shared by all reports and created lazily, once, through ExtraData, so device details are
        /// gathered a single time.
        /// </summary>
        private static AdditionalReportData _extraData;
        public string AppVersion;

        public string ErrorHint;

        public string ErrorName;

        public string Platform;

        public string PlatformVersion;

        public string RawData;

        public string GameId;

        public ErrorReport(string gameId, string errorHint, string errorName, string rawData)
        {
            GameId = gameId;
            ErrorHint = errorHint;
            ErrorName = errorName;
            RawData = rawData;
            Platform = Application.platform.ToString();
            PlatformVersion = SystemInfo.operatingSystem;
            AppVersion = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersion;
            // When the client object is available, its key is stored on the shared ExtraData, so
            // it stays set for later reports too.
            if (MideRel.JellyServiceLocator.CkmClient != null)
            {
                string secretKey = MideRel.JellyServiceLocator.CkmClient.SecretKey;
                ExtraData.SecretKey = secretKey;
            }
        }

        public static AdditionalReportData ExtraData
        {
            get
            {
                return _extraData ?? (_extraData = new AdditionalReportData());
            }
        }

        public class AdditionalReportData
        {
            public string DeviceModel;
            public string DeviceName;
            public string DeviceType;
            public string SecretKey;
            public string UDID;
            public float dpi;
            public string graphicsDeviceName;
            public string graphicsDeviceVendor;
            public int graphicsMemorySize;
            public int maxTextureSize;
            public int processorCount;
            public string processorType;
            public int resolutionHeight;
            public int resolutionWidth;
            public int systemMemorySize;
            public string unityVersion;

            /// <summary>
            /// Reads device, screen and graphics information. Because of the empty catch, a failing
            /// read leaves that field and every later one at its default instead of stopping report
            /// creation.
            /// </summary>
            public AdditionalReportData()
            {
                try
                {
                    DeviceModel = SystemInfo.deviceModel;
                    DeviceName = SystemInfo.deviceName;
                    DeviceType = SystemInfo.deviceType.ToString();
                    UDID = JellyUniqueIdentifierUtil.GetUniqueIdentifier();
                    systemMemorySize = SystemInfo.systemMemorySize;
                    processorCount = SystemInfo.processorCount;
                    processorType = SystemInfo.processorType;
                    resolutionWidth = Screen.currentResolution.width;
                    resolutionHeight = Screen.currentResolution.height;
                    dpi = Screen.dpi;
                    graphicsDeviceName = SystemInfo.graphicsDeviceName;
                    graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor;
                    graphicsMemorySize = SystemInfo.graphicsMemorySize;
                    maxTextureSize = SystemInfo.maxTextureSize;
                    unityVersion = Application.unityVersion;
                }
                catch
                {
                }
            }
        }
    }

    private const string ERROR_REPORT_MESSAGE_TYPE = "ErrorReport";

    private bool _didInit;

    private string[] _ignoredPhrases;

    private PreloginData.LogLevelType _minLogLevel;
    private PreloginData.LogLevelType _minTraceLogLevel;

    private string _reportUrl;

    private string _gameId;

    /// <summary>
    /// Used until InitLogger overrides it from prelogin data.
    /// </summary>
    private int _maxLogMessageLength = 10000;

    /// <summary>
    /// Starts true. OldOnLogCallback clears it after the first message that passes the filter, so
    /// that callback acts only once.
    /// </summary>
    private bool _didSendBugReport = true;


    public ErrorReportingManager()
    {
    }

    /// <summary>
    /// Returns early on null data or an empty LogURL, which leaves no callback registered. The
    /// callback choice is fixed the first time registration runs. Later calls update the
    /// thresholds, phrases and limit but don't register again. Exceptions are logged, not thrown.
    /// </summary>
    public void InitLogger(PreloginData preloginData)
    {
        try
        {
            if (preloginData == null)
                return;
            _reportUrl = preloginData.LogURL;
            _gameId = preloginData.GameId;
            if (String.IsNullOrEmpty(_reportUrl))
            {
                return;
            }
            _maxLogMessageLength = preloginData.MaxLogMessageLength;
            _minLogLevel = (PreloginData.LogLevelType)preloginData.LogLevel;
            _ignoredPhrases = preloginData.IgnoredLogPhrases;
            _minTraceLogLevel = (PreloginData.LogLevelType)preloginData.TraceLogUnityLogLevel;
            if (!_didInit)
            {
                if (preloginData.UseOldErrorReporting)
                {
                    Application.RegisterLogCallback(OldOnLogCallback);
                }
                else
                {
                    Application.RegisterLogCallback(OnLogCallback);
                }
            }
            _didInit = true;
            Debugger.Log("Successfully set up error reporting.");
        }
        catch (Exception ex)
        {
            Debugger.Log(ex.Message, Debugger.LogLevelType.Error);
        }
    }

    /// <summary>
    /// Maps Unity log types to the server's level enum, counting asserts as errors. Callers compare
    /// the results with &lt; and &gt;=, so they rely on the numeric order of LogLevelType.
    /// </summary>
    static PreloginData.LogLevelType TranslateUnityErrorType(LogType toTranslate)
    {
        switch (toTranslate)
        {
            case LogType.Error:
                return PreloginData.LogLevelType.Error;
            case LogType.Assert:
                return PreloginData.LogLevelType.Error;
            case LogType.Warning:
                return PreloginData.LogLevelType.Warn;
            case LogType.Log:
                return PreloginData.LogLevelType.Log;
            case LogType.Exception:
                return PreloginData.LogLevelType.Exception;
            default:
                return PreloginData.LogLevelType.None;
        }
    }

    /// <summary>
    /// A message qualifies only when a report URL is set, the condition is non-empty, its level is
    /// at least _minLogLevel, and its lowercased text contains none of the ignored phrases.
    /// </summary>
    private bool ShouldSendErrorReport(string condition, string stacktrace, LogType type)
    {
        if (String.IsNullOrEmpty(_reportUrl) || String.IsNullOrEmpty(condition))
        {
            return false;
        }

        if (TranslateUnityErrorType(type) < _minLogLevel)
        {
            return false;
        }

        if (_ignoredPhrases != null)
        {
            string conditionLower = condition.ToLower();
            foreach (var ignoredPhrase in _ignoredPhrases)
            {
                if (conditionLower.Contains(ignoredPhrase))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the message to the main trace log when its level reaches _minTraceLogLevel. When
    /// prelogin data enables it, it also emails the whole main trace log for every exception-type
    /// message. Exceptions are swallowed, so a failure here never reaches the logging caller.
    /// </summary>
    void OnLogTraceLogCallback(string condition, string stacktrace, LogType type)
    {
        try
        {
            bool shouldLogTrace = TranslateUnityErrorType(type) >= _minTraceLogLevel;

            if (shouldLogTrace)
            {
                MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("LOG:    " + type + ":    " + condition + ":    " + stacktrace, "Main");
            }


            var preloader = MideRel.JellyServiceLocator.PreloginManager;
            if (preloader.Data.TraceLogSendOnException && type == LogType.Exception)
            {
                var log = MideRel.JellyServiceLocator.TraceLogManager.ExtractLogAsClearText("Main");
                var expectionIdentifier = JellyUniqueIdentifierUtil.GetUniqueIdentifier() + ":EXCEPTION";
                SendGridClient.Instance.SendEmail("TraceLog " + expectionIdentifier, log);
            }
        }
        catch
        {
        }
    }

    private void OnLogCallback(string condition, string stacktrace, LogType type)
    {
        try

        {
            // Messages that don't qualify for a report still reach the trace log.
            if (!ShouldSendErrorReport(condition, stacktrace, type))
            {
                OnLogTraceLogCallback(condition, stacktrace, type);
                return;
            }

            // With the default limit of 10000, a 12000-character condition keeps its first 10000
            // characters. The stack trace is cut the same way.
            if (!String.IsNullOrEmpty(condition) && condition.Length > _maxLogMessageLength)
            {
                condition = condition.Substring(0, _maxLogMessageLength);
            }

            if (!String.IsNullOrEmpty(stacktrace) && stacktrace.Length > _maxLogMessageLength)
            {
                stacktrace = stacktrace.Substring(0, _maxLogMessageLength);
            }

            ErrorReport errorReport = new ErrorReport(_gameId, String.Empty, condition, stacktrace);
            // The post runs as a coroutine, so this callback returns before the report is sent.
            CoroutineService.StartCoroutine(SQSSender.PostReport(_reportUrl, errorReport, ERROR_REPORT_MESSAGE_TYPE));
        }
        catch
        {
        }

        // For qualifying messages this runs after the report, with the truncated text. It is still
        // reached when building or posting the report throws, since that exception is swallowed.
        OnLogTraceLogCallback(condition, stacktrace, type);
    }

    /// <summary>
    /// Instead of posting, this path writes the first qualifying message to the debugger in
    /// development builds. After that, it ignores every later message.
    /// </summary>
    private void OldOnLogCallback(string condition, string stackTrace, LogType type)
    {
        if (!_didSendBugReport || !ShouldSendErrorReport(condition, stackTrace, type))
        {
            return;
        }

        if (PirateKingsClientMasterConfiguration.Instance.IsDevelopment)
        {
            Debugger.Log(
                String.Format("{0}\n{1}", condition, stackTrace),
                Debugger.LogLevelType.Error);
        }

        _didSendBugReport = false;
    }
}
