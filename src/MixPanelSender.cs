/*
 * Forwards analytics callbacks to Mixpanel. Player-data actions become Mixpanel engage options, by
 * the same mapping for sync requests and direct data changes. Events are sent together with
 * AnalyticsManager.SuperProperties. Transactions pass through unchanged. Stopping a timed event
 * does nothing.
 */
using System;
using System.Collections.Generic;
using PirateKings.Managers.Analytics;
using Web_Service.ServerObjects;

public class MixPanelSender : AbstarctAnalyticsSender
{
    public override void OnPlayerTransaction(DateTime time, float price)
    {
        Mixpanel.SendTransaction(time, price);
    }

    public override void OnDataSyncRequested(IAnalyticsSyncRequest request)
    {
        Mixpanel.EngageOptions option = ConvertToEngageOption(request.Action);
        Mixpanel.SendEngage(option, request.Parameters);
    }

    private Mixpanel.EngageOptions ConvertToEngageOption(AnalyticsManager.PlayerDataAction analyticsAction)
    {
        // Set is the starting value, so Set and any action not listed below both map to the set
        // option.
        Mixpanel.EngageOptions engageOptions = Mixpanel.EngageOptions.set;
        switch (analyticsAction)
        {
            case AnalyticsManager.PlayerDataAction.Set_Once:
                engageOptions = Mixpanel.EngageOptions.set_once;
                break;
            case AnalyticsManager.PlayerDataAction.Add:
                engageOptions = Mixpanel.EngageOptions.add;
                break;
            case AnalyticsManager.PlayerDataAction.Append:
                engageOptions = Mixpanel.EngageOptions.append;
                break;
            case AnalyticsManager.PlayerDataAction.Union:
                engageOptions = Mixpanel.EngageOptions.union;
                break;
        }

        return engageOptions;
    }

    public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
    {
        // Same mapping as ConvertToEngageOption, written inline. Unlisted actions, including Set,
        // send set.
        Mixpanel.EngageOptions option = Mixpanel.EngageOptions.set;
        switch (action)
        {
            case AnalyticsManager.PlayerDataAction.Set_Once:
                option = Mixpanel.EngageOptions.set_once;
                break;
            case AnalyticsManager.PlayerDataAction.Add:
                option = Mixpanel.EngageOptions.add;
                break;
            case AnalyticsManager.PlayerDataAction.Append:
                option = Mixpanel.EngageOptions.append;
                break;
            case AnalyticsManager.PlayerDataAction.Union:
                option = Mixpanel.EngageOptions.union;
                break;
        }
        
        Mixpanel.SendEngage(option, parameters);
    }

    public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
    {
    }

    public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        // isTimed is not passed on. Timed and untimed events are sent the same way.
        Mixpanel.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
    }
}
