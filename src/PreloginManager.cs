using System;
using System.Collections;
using Assets.Scripts.Managers.Handlers;
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKingsConfigurationEditor;

/// <summary>
/// Holds the data the client needs before it logs in: the deep link a push notification opened
/// the game with, and the prelogin settings. No address serves prelogin settings, so they are the
/// defaults of PreloginData, with reports sent to the configured server and cloud analytics on.
/// </summary>
public class PreloginManager
{
    public PreloginManager()
    {
        PushNotificationDeepLinkHandler = new PushNotificationDeepLinkHandler();
    }

    public PreloginData Data { get; private set; }

    public PushNotificationDeepLinkHandler PushNotificationDeepLinkHandler { get; private set; }

    public void LoadDeepLinkData()
    {
        PushNotificationDeepLinkHandler.InitializeAndExtractDeepLinkData();
    }

    public IEnumerator LoadPreloginData(Action<bool, PreloginData> callback)
    {
        Data = new PreloginData
        {
            IsDefaultValues = true,
            LogURL = PirateKingsClientMasterConfiguration.Instance.PirateKingsServerBaseAddress + "/log",
            CloudAnalyticsOn = true
        };
        yield return null;
        callback(true, Data);
    }
}
