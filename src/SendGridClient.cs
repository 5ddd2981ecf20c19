using System.Collections.Generic;
using MideRel;

/// <summary>
/// Sends support e-mails (trace logs) through the game server's mail path from the configuration.
/// </summary>
public class SendGridClient
{
    private const string MAIL_PATH = "/mail/send";

    private static readonly SendGridClient _instance = new SendGridClient();

    public static SendGridClient Instance { get { return _instance; } }

    public void SendEmail(string subject, string body)
    {
        Debugger.Log("[Mail] Sending \"" + subject + "\" (" + (body == null ? 0 : body.Length) + " chars)");
        SQSSender.Post(MAIL_PATH, JsonUtil.Serialize(new Dictionary<string, string> { { "Subject", subject }, { "Body", body } }));
    }
}
