/*
 * Sends analytics events once Init has run. SendEvent merges super properties and event parameters
 * into one dictionary and wraps it as JSON with the event id and the queue address. It then logs
 * the event and posts the JSON to a fixed path through SQSSender.
 */
using System.Collections.Generic;
using MideRel;

/// <summary>
/// Analytics events for the message-queue tracker: each event, merged with the super properties, is logged and
/// posted through SQSSender.
/// </summary>
public static class SQSTracking
{
    private const string EVENT_PATH = "/sqs/event";

    private static string _queueUrl;

    public static bool IsInitialized { get { return _queueUrl != null; } }

    public static void Init(string queueUrl)
    {
        // A null address is stored as empty, so even Init(null) turns IsInitialized on; before any
        // Init call, SendEvent does nothing.
        _queueUrl = queueUrl ?? string.Empty;
    }

    public static void SendEvent(string eventId, Dictionary<string, object> parameters, Dictionary<string, object> superProperties)
    {
        if (!IsInitialized)
        {
            return;
        }

        var properties = new Dictionary<string, object>();
        if (superProperties != null)
        {
            foreach (var pair in superProperties)
            {
                properties[pair.Key] = pair.Value;
            }
        }
        if (parameters != null)
        {
            // Parameters are copied after super properties, so on a shared key the parameter wins,
            // e.g. super level 3 and parameter level 4 send 4.
            foreach (var pair in parameters)
            {
                properties[pair.Key] = pair.Value;
            }
        }

        var json = JsonUtil.Serialize(new Dictionary<string, object> { { "Event", eventId }, { "Queue", _queueUrl }, { "Properties", properties } });
        // The log shows only the event's own parameters, not the merged properties that are
        // posted.
        Debugger.Log("[SQS] Event " + eventId + " " + JsonUtil.Serialize(parameters));
        SQSSender.Post(EVENT_PATH, json);
    }
}
