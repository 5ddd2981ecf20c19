/*
 * Plugs the AppsFlyer SDK into the UserTrackerBase hooks. The base Initialize calls InitTracker
 * first, which sets the dev key, debug mode, app id and GCM project number from the client
 * configuration. It then calls GetTrackingData, which requests conversion data and tracks the
 * launch. Plain and rich events both go out as AppsFlyer rich events. App-open reports send
 * nothing.
 */
using System;
using MideRel;
using MideRel.Logs;
using PirateKingsConfigurationEditor;
using System.Collections.Generic;

public class AppsFlyerTracker : UserTrackerBase
{
    protected override void InitTracker()
    {
        Debugger.Log("Initializing AppsFlyer plugin", Debugger.LogLevelType.Log);

        PirateKingsClientMasterConfiguration clientConfig = PirateKingsClientMasterConfiguration.Instance;
        AppsFlyer.setAppsFlyerKey(clientConfig.CurrentKeys.AppsFlyerDevKey);
        AppsFlyer.setIsDebug(clientConfig.IsDevelopment);
        // IMEI collection is switched off explicitly.
        AppsFlyer.setCollectIMEI(false);
        AppsFlyer.setAppID(clientConfig.CurrentKeys.BundleId);
        AppsFlyer.setGCMProjectNumber(clientConfig.CurrentKeys.GpsAppId);
    }

    protected override void SendRichEvent(string eventName, Dictionary<String, String> values)
    {
        AppsFlyer.trackRichEvent(eventName, values);
    }

    protected override void SendAppOpenEvent()
    {

    }

    protected override void SendEvent(string eventName)
    {
        // A plain event is sent as a rich event with an empty value dictionary.
        SendRichEvent(eventName, new Dictionary<string, string>());
    }

    protected override void GetTrackingData()
    {
        Debugger.Log("AppsFlyer: Loading conversion data for android.", Debugger.LogLevelType.Log);
        var appsFlyerCallbacks = JellyServiceLocator.AppsFlyerCallbacks;
        // Conversion results come back as messages to the callbacks object, looked up by its name,
        // under these two method names.
        AppsFlyer.loadConversionData(appsFlyerCallbacks.name, "didReceiveConversionData", "didReceiveConversionDataWithError");
        AppsFlyer.trackAppLaunch();
    }
}
