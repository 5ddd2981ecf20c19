using System.Collections;
using System.Collections.Generic;
using System.Text;
using MideRel;
using PirateKingsConfigurationEditor;
using UnityEngine;

/// <summary>
/// Posts reports meant for the remote message queue. They go to the game server's address from the
/// configuration plus a path, never to the queue host named in the prelogin data, which travels in the body.
/// </summary>
public static class SQSSender
{
    private const string REPORT_PATH = "/sqs/report";

    public static IEnumerator PostReport(string queueUrl, object report, string messageType)
    {
        var body = new Dictionary<string, object>
        {
            { "MessageType", messageType },
            { "Queue", queueUrl },
            { "Body", report },
        };
        var www = Post(REPORT_PATH, JsonUtil.Serialize(body));
        if (www == null)
        {
            yield break;
        }
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[SQS] " + messageType + " not delivered: " + www.error);
        }
    }

    /// <summary>Starts a JSON POST to the configured server address plus the path; null when no server is set.</summary>
    public static WWW Post(string path, string json)
    {
        var configuration = PirateKingsClientMasterConfiguration.Instance;
        var baseAddress = configuration == null ? null : configuration.PirateKingsServerBaseAddress;
        if (string.IsNullOrEmpty(baseAddress))
        {
            return null;
        }
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        return new WWW(baseAddress.TrimEnd('/') + path, Encoding.UTF8.GetBytes(json), headers);
    }
}
