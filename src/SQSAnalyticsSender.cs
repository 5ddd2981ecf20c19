/*
 * Sends analytics events to an SQS-based tracker set up with the URL given to the constructor.
 * Only OnEvent forwards anything, adding AnalyticsManager.SuperProperties and ignoring isTimed.
 * The other callbacks do nothing.
 */
using System;
using System.Collections.Generic;

public class SQSAnalyticsSender : AbstarctAnalyticsSender
{
    public SQSAnalyticsSender(string sqsUrl)
    {
        SQSTracking.Init(sqsUrl);
    }

    public override void OnDataSyncRequested(PirateKings.Managers.Analytics.IAnalyticsSyncRequest request)
    {
    }

    public override void OnPlayerTransaction(DateTime time, float price)
    {
    }

    public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
    {
    }

    public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
    {
    }

    public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        SQSTracking.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
    }
}
