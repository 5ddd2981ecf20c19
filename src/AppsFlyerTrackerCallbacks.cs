/*
 * Collects install attribution data after login and forwards it to analytics. ProcessLoginResponse
 * starts a coroutine that takes one of two paths. If the login response carries both an AppsFlyer
 * id and attribution data, that data goes straight to the analytics hand-off. Otherwise the
 * coroutine waits until didReceiveConversionData has stored the raw conversion string and id, and
 * sends them to the server with SetAttributionData, whose callback then uses the same hand-off.
 * The hand-off polls AnalyticsManager until it accepts attribution data. Awake must run first,
 * because it sets the coroutine service that every coroutine here is started through.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;

using PirateKings.Framework.Services;
using UnityEngine;
using Assets.Scripts.Web_Service.ServerObjects;
using Debug = UnityEngine.Debug;
using PirateKings;
using PirateKings.Managers.Helpers;

/// <summary>
/// Receives AppsFlyer SDK callbacks by public method name and keeps the conversion data from the
/// first successful one for the login flow.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    /// <summary>
    /// Selects which canned JSON SimulateAppsFlyerResponse returns; None, or any value without a
    /// case, makes it return null.
    /// </summary>
    public enum AppsFlyerEditorSimulationType
    {
        None,
        Random,
        Organic,
        FullRef,
        HalfREf
    }

    /// <summary>
    /// Raw data sent to the server when IsAppsFlyerSupported is false.
    /// </summary>
    private const string UNSUPPORTED_PLATFORM_ATTRIBUTION_DATA = "{ \"af_status\": \"Organic\" }";
    private const string APPSFLYER_ORGANIC_RESPONSE_EXAMPLE = "{\"af_message\":\"organic install\",\"af_status\":\"Organic\"}";
    private const string APPSFLYER_FULL_REFERRAL_EXAMPLE = "{\"media_source\":\"JellyQA\",\"campaign\":\"TestCampaign\",\"af_dp\":\"DoublePen\",\"af_sub1\":\"supBublisher\"}";
    /// <summary>
    /// Same as the full referral example without af_dp and af_sub1, for testing a referral with
    /// only source and campaign.
    /// </summary>
    private const string APPSFLYER_HALF_REFERRAL_EXAMPLE = "{\"media_source\":\"JellyQA\",\"campaign\":\"TestCampaign\"}";

    /// <summary>
    /// Returned by GetAppsFlyerId on web in place of an SDK-generated id.
    /// </summary>
    private const string APPSFLYER_WEB_CLIENT_ID = "pkweb";
    /// <summary>
    /// Doubled braces are string.Format escapes for literal braces; {0} fills media_source and {1}
    /// fills campaign.
    /// </summary>
    private const string APPSFLYER_WEB_REFERRAL_FORMAT = "{{\"media_source\":\"{0}\",\"campaign\":\"{1}\"}}";
    private const string APPSFLYER_WEB_ORGANIC_RESPONSE = "{\"af_message\":\"Organic install\",\"af_status\":\"Organic\"}";
    /// <summary>
    /// Query parameter names read by GenerateConversionDataForWebPlatform: adnet becomes
    /// media_source and adref becomes campaign.
    /// </summary>
    private const string WEB_ADS_NETWORK_PARAM_NAME = "adnet";
    private const string WEB_REF_NETWORK_PARAM_NAME = "adref";

    public const string WEB_DEFAULT_BROWSER_REQUEST_FOR_EDITOR = "adnettest.adreftest";

    /// <summary>
    /// Pool for the Random simulation type, indexed with Random.Range(0, Length), so each of the
    /// three entries can be picked.
    /// </summary>
    private static readonly string[] SIMULATED_APPSFLYER_RESULTS =
    {
        APPSFLYER_ORGANIC_RESPONSE_EXAMPLE, APPSFLYER_FULL_REFERRAL_EXAMPLE, APPSFLYER_HALF_REFERRAL_EXAMPLE
    };

    /// <summary>
    /// Assigned only in Awake, and all coroutines in this class are started through it.
    /// </summary>
    private PirateKings.Framework.Services.ICoroutineService CoroutineService { get; set; }

    [UnityEngine.SerializeField]
    private AppsFlyerEditorSimulationType _simulateAppsFlyerInEditor;

    /// <summary>
    /// bool is we got the callback from AppsFlyer for this session. If not, we send None.
    /// Once we receive this flag is true.
    /// </summary>
    private bool _didGetDataFromAppsFlyer;

    /// <summary>
    /// Raw string data coming from AppsFlyer callback or PlayerPrefs.
    /// </summary>
    private string _appsflyerRawData;

    /// <summary>
    /// The appsflyer id retreived by last server's login response.
    /// </summary>
    private string _appsflyerId;

    /// <summary>
    /// Bounds in whole seconds for SimulateAppsFlyerCoro; the int Random.Range excludes the upper
    /// bound, so the defaults give 5 to 105 seconds.
    /// </summary>
    [UnityEngine.SerializeField]
    private int _minSimulatedResponseDelay = 5;

    [UnityEngine.SerializeField]
    private int _maxSimulatedResponseDelay = 106;

    /// <summary>
    /// Builds AppsFlyer-style conversion JSON from web query parameters. For example, adnet=x and
    /// adref=y give {"media_source":"x","campaign":"y"}.
    /// </summary>
    public string GenerateConversionDataForWebPlatform(IDictionary<string, string> httpGetParams)
    {
        string publisherToReturn = string.Empty;
        string mediaSourceToReturn = string.Empty;

        if (httpGetParams != null)
        {
            // TryGetValue sets the out value to null when the key is missing, replacing the
            // string.Empty default, so the check below must treat null as absent.
            httpGetParams.TryGetValue(WEB_ADS_NETWORK_PARAM_NAME, out publisherToReturn);
            httpGetParams.TryGetValue(WEB_REF_NETWORK_PARAM_NAME, out mediaSourceToReturn);
        }

        // Both parameters are required; if either one is missing or empty, the result is the
        // organic response.
        if (!string.IsNullOrEmpty(publisherToReturn) && !string.IsNullOrEmpty(mediaSourceToReturn))
        {
            string conversionDataToReturn = string.Format(APPSFLYER_WEB_REFERRAL_FORMAT, publisherToReturn, mediaSourceToReturn);
            return conversionDataToReturn;
        }
        else
        {
            return APPSFLYER_WEB_ORGANIC_RESPONSE;
        }
    }

    /// <summary>
    /// @returns AppsFlyerId or null
    /// </summary>
    private string GetAppsFlyerId()
    {
        if (IsAppsFlyerSupported)
        {
            // Web has no SDK id, so a fixed client id is used there; other platforms ask the
            // AppsFlyer SDK.
            if (RuntimePlatformHelper.IsWeb)
            {
                return APPSFLYER_WEB_CLIENT_ID;
            }
            else
            {
                return AppsFlyer.getAppsFlyerId();
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true on every platform, so each caller takes its supported branch.
    /// </summary>
    private bool IsAppsFlyerSupported
    {
        get { return true; }
    }

    #region Public Functions.

    /// <summary>
    /// Processes the login response from the server.
    /// This is a async process. Your should wait until DoneCheckingLoginResponse is true.
    /// </summary>
    /// <param name="response">Response.</param>
    public void ProcessLoginResponse(LoginResponse response)
    {
        IEnumerator coroutine = ProcessLoginResponseCoroutine(response);
        CoroutineService.StartCoroutine(coroutine);
    }

    #endregion

    /// <summary>
    /// Maps the serialized simulation type to one of the canned responses above.
    /// </summary>
    private string SimulateAppsFlyerResponse()
    {
        switch (_simulateAppsFlyerInEditor)
        {
            case AppsFlyerEditorSimulationType.Random:
                return SIMULATED_APPSFLYER_RESULTS[Random.Range(0, SIMULATED_APPSFLYER_RESULTS.Length)];

            case AppsFlyerEditorSimulationType.Organic:
                return APPSFLYER_ORGANIC_RESPONSE_EXAMPLE;

            case AppsFlyerEditorSimulationType.HalfREf:
                return APPSFLYER_HALF_REFERRAL_EXAMPLE;

            case AppsFlyerEditorSimulationType.FullRef:
                return APPSFLYER_FULL_REFERRAL_EXAMPLE;
        }

        return null;
    }

    /// <summary>
    /// Gets a value indicating whether we finished handling the login response.
    /// Once done, this value will be true.
    /// </summary>
    /// <value><c>true</c> if done checking login response; otherwise, <c>false</c>.</value>
    public bool DoneCheckingLoginResponse { get; private set; }

    /// <summary>
    /// Runs the coroutine to wait until login response processed.
    /// </summary>
    /// <returns>The until login response is processed coro.</returns>
    /// <param name="timeoutSeconds">Timeout seconds.</param>
    public Coroutine WaitUntilLoginResponseIsProcessed(float timeoutSeconds)
    {
        return CoroutineService.StartCoroutine(WaitUntilLoginResponseIsProcessedCoro(timeoutSeconds));
    }

    /// <summary>
    /// Polls once per frame. When the timeout passes it ends the same way as on success, so callers
    /// must read DoneCheckingLoginResponse to tell the two apart.
    /// </summary>
    IEnumerator WaitUntilLoginResponseIsProcessedCoro(float timeoutSeconds)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Waiting for appsflyer to process login response.", "Main");
        // Time.time is scaled game time, so the timeout stretches with Time.timeScale and does not
        // advance while it is zero.
        float startTime = Time.time;

        while (!DoneCheckingLoginResponse)
        {
            if (Time.time - startTime > timeoutSeconds)
            {
                yield break;
            }

            yield return null;
        }
    }

    IEnumerator ProcessLoginResponseCoroutine(LoginResponse response)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Processing AppsFlyer logic from login response...", "Main");
        // Set before any check, so WaitUntilLoginResponseIsProcessed releases its waiters as soon
        // as this coroutine starts, whatever the outcome below.
        DoneCheckingLoginResponse = true;

        // if we didn't get a successful login response, we must not complete this task.
        // this will stop the loading flow, preventing Modal of being closed, and game data loaded.
        // for this case you should get a Login failed error anyway.
        if (response == null || response.ErrorCode != ErrorCodeType.OK)
        {
            string error = response == null ? "Null LoginResponse" : response.ErrorCode.ToString();

            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Not processing attribution data - Login response has an error: " + error, "Main");
            yield break;
        }

        // The server copy is used only when it has both parts; a missing id or missing data falls
        // through to the SDK path.
        var shouldUseAttributionDataFromLoginResponse = response.AttributionData != null && !string.IsNullOrEmpty(response.AppsFlyerId);

        if (shouldUseAttributionDataFromLoginResponse)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Got attribution data from login response", "Main");
            SubmitAttributionDataToAnalyticsManager(response.AppsFlyerId, response.AttributionData, response.IsOrganic);

            yield break;
        }

        // These two branches only log the mismatch; both cases continue to the SDK path below.
        if (string.IsNullOrEmpty(response.AppsFlyerId) && response.AttributionData != null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Server sent attribution data, but null appsflyer id", "Main");
        }
        else if (response.AppsFlyerId != null && response.AttributionData == null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Server sent appsflyer id, but null attribution data", "Main");
        }

        if (IsAppsFlyerSupported)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Expecting response from appsflyer soon...", "Main");

            // Waits one frame at a time with no timeout until didReceiveConversionData sets the
            // flag; if the SDK never calls back, nothing is sent to the server.
            while (!_didGetDataFromAppsFlyer)
            {
                yield return null;
            }
        }
        else
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Platform does not support AppsFlyer - sending default attribution string", "Main");
            _appsflyerRawData = UNSUPPORTED_PLATFORM_ATTRIBUTION_DATA;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Sending rawAttributionData to server...", "Main");

        // The formatted version must parse as a plain integer: "123" works, while "1.2.3" fails
        // and ends the coroutine without contacting the server.
        var gameVersionStr = PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersionFormatted;
        int gameVersion = 0;

        if (!int.TryParse(gameVersionStr, out gameVersion))
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Failed parsing client version for server request from string: '" + gameVersionStr + "'", "Main");
            yield break;
        }

        // _appsflyerRawData keeps whatever was stored before, and can still be null if the
        // callback brought null or empty data.
        MideRel.JellyServiceLocator.CkmClient.SetAttributionData(gameVersion, _appsflyerId, _appsflyerRawData, SetAttributionDataCallback);
    }

    /// <summary>
    /// On success, analytics receives the id, data and organic flag returned by the server; errors
    /// are only logged and nothing is retried.
    /// </summary>
    private void SetAttributionDataCallback(SetAttributionDataResponse response)
    {
        if (response.ErrorCode != ErrorCodeType.OK)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Error during receiving attribution data from our server. ErrorCode: " + response.ErrorCode, "Main");
        }
        else
        {
            SubmitAttributionDataToAnalyticsManager(response.AppsFlyerID, response.AttributionData, response.IsOrganic);
        }
    }

    /// <summary>
    /// Logs every name and value pair received, then hands off to a coroutine that waits for
    /// analytics to be ready.
    /// </summary>
    private void WaitForAnalyticsToInitializeAndSendAttributionData(string appsFlyerId, DynamicParameter[] attributionData, bool isOrganic)
    {
        string logString = "[AppsFlyerTrackerCallbacks] Using attribution data from server: ID: " + appsFlyerId + " : ";

        if (attributionData.IsNullOrEmpty())
        {
            logString += "Server gave null or empty attribution data.";
        }
        else
        {
            foreach (DynamicParameter param in attributionData)
            {
                logString += "\n\t'" + param.Name + "'='" + param.Value + "'";
            }
        }

        JellyServiceLocator.TraceLogManager.WriteEntry(logString, "Main");
        IEnumerator coroutine = WaitForAnalyticsToInitializeAndSendAttributionDataCoro(appsFlyerId, attributionData, isOrganic);
        CoroutineService.StartCoroutine(coroutine);
    }

    private IEnumerator WaitForAnalyticsToInitializeAndSendAttributionDataCoro(string appsFlyerId, DynamicParameter[] attributionData, bool isOrganic)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Waiting for analytics to allow setting attribution data...", "Main");

        // Polls every frame with no timeout until AnalyticsManager allows attribution data to be
        // set.
        while (!AnalyticsManager.CanSetAttributionData)
        {
            yield return null;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Sending AttributionData given by server to analytics", "Main");
        AnalyticsManager.SetAttributionData(appsFlyerId, attributionData, isOrganic);
    }

    /// <summary>
    /// Shared entry point for the login-response path and the server-callback path. IsInitialized
    /// only changes the log, and the data is always passed on.
    /// </summary>
    public void SubmitAttributionDataToAnalyticsManager(string appsFlyerId, DynamicParameter[] attributionData, bool isOrganic)
    {
        if (!AnalyticsManager.IsInitialized)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Want to sending AttributionData to analytics, waiting for analytics manager to initialize...", "Main");
        }
        WaitForAnalyticsToInitializeAndSendAttributionData(appsFlyerId, attributionData, isOrganic);
    }
    #region Appsflyer iOS & Android callbacks

    /// <summary>
    /// Only the first call in a session counts, because the flag is set at once and later calls are
    /// ignored. The flag is set even for null or empty data, which releases the wait in
    /// ProcessLoginResponseCoroutine with the previously stored raw data.
    /// </summary>
    public void didReceiveConversionData(string conversionData)
    {
        if (IsAppsFlyerSupported && !_didGetDataFromAppsFlyer)
        {
            // The id is read when conversion data arrives and is later sent to the server next to
            // the raw data.
            _appsflyerId = GetAppsFlyerId();
            JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] AppsFlyerId is '" + _appsflyerId + "'", "Main");
            _didGetDataFromAppsFlyer = true;

            if (string.IsNullOrEmpty(conversionData))
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Error: got null or empty conversion data", "Main");
            }
            else
            {
                JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("[AppsFlyerTrackerCallbacks] Saving conversion data from callback:\n{0}", conversionData), "Main");

                _appsflyerRawData = conversionData;
            }
        }
    }

    public string GetSimulatedHttpRequestString()
    {
        return WEB_DEFAULT_BROWSER_REQUEST_FOR_EDITOR;
    }

    /// <summary>
    /// Only logs the error and does not set _didGetDataFromAppsFlyer, so a waiting login coroutine
    /// keeps waiting for a successful callback.
    /// </summary>
    public void didReceiveConversionDataWithError(string error)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] got conversion data error = " + error, "Main");
    }

    /// <summary>
    /// Receipt validation and app-open attribution callbacks below only log their payloads and
    /// touch no state.
    /// </summary>
    public void didFinishValidateReceipt(string validateResult)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] got didFinishValidateReceipt  = " + validateResult, "Main");
    }

    public void didFinishValidateReceiptWithError(string error)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] got idFinishValidateReceiptWithError error = " + error, "Main");
    }

    /// <summary>
    /// This function is only for unity iOS.
    /// This function will call when app is opened by another app instead of user launch an app manually. This
    /// is the function for developer to handle deep link properly if needed.
    /// </summary>
    /// <param name="validateResult">Validate result.</param>
    public void onAppOpenAttribution(string validateResult)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks]got onAppOpenAttribution  = " + validateResult, "Main");
    }

    /// <summary>
    /// This function is only for unity iOS.
    /// </summary>
    /// <param name="error">Error content.</param>
    public void onAppOpenAttributionFailure(string error)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks]got onAppOpenAttributionFailure error = " + error, "Main");
    }

    #endregion

    #region Unity MonoBehaviour

    void Awake()
    {
        // Must run before ProcessLoginResponse or WaitUntilLoginResponseIsProcessed, which start
        // their coroutines through this service.
        CoroutineService = MideRel.JellyServiceLocator.CoroutineService;
    }

    /// <summary>
    /// Stands in for the SDK: after a random delay it delivers a canned response through the same
    /// didReceiveConversionData path as the real callback.
    /// </summary>
    IEnumerator SimulateAppsFlyerCoro()
    {
        // If min equals max, the int Random.Range returns min, so the delay is exactly that many
        // seconds.
        int fakeAppsFlyerDelay = Random.Range(_minSimulatedResponseDelay, _maxSimulatedResponseDelay);
        JellyServiceLocator.TraceLogManager.WriteEntry("[AppsFlyerTrackerCallbacks] Going to fake appsflyer response in " + fakeAppsFlyerDelay + " seconds.", "Main");

        yield return new WaitForSeconds(fakeAppsFlyerDelay);

        string simulatedResponse = SimulateAppsFlyerResponse();
        didReceiveConversionData(simulatedResponse);
    }
    #endregion
}
