using System;
using System.Collections.Generic;
using PirateKings.Managers.Analytics;


/// <summary>
/// Base class for analytics back ends; each event and sync request is passed to every
/// implementation.
/// </summary>
public abstract class AbstarctAnalyticsSender
{
    public abstract void OnDataSyncRequested(IAnalyticsSyncRequest request);

    public abstract void OnPlayerTransaction(DateTime time, float price);

    public abstract void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters);

    public abstract void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters);

    public abstract void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters);
}
