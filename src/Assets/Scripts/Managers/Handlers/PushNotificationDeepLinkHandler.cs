/*
 * Captures the id carried by a push notification that opened the app. A handler on the messaging
 * manager's received event finds the "notificationData" extra, parses it as JSON into
 * NotificationData, and passes its Id back to be stored on DeepLinkNotificationData. Until such a
 * notification arrives, the stored Id stays empty rather than null.
 */
#region

using System;
using System.Text;
using MideRel.Extensions;
using MideRel.Logs;

#endregion

namespace Assets.Scripts.Managers.Handlers
{
    public class PushNotificationDeepLinkHandler
    {
        public NotificationData DeepLinkNotificationData { get; private set; }

        public PushNotificationDeepLinkHandler()
        {
            DeepLinkNotificationData = new NotificationData
            {
                Id = string.Empty
            };
        }

        public void InitializeAndExtractDeepLinkData()
        {
            // Each call attaches another handler to the received event.
            ExtractDeepLinkData(notificationId =>
            {
                DeepLinkNotificationData.Id = notificationId;
                UnityEngine.Debug.Log(DeepLinkNotificationData);
            });
        }

        private void ExtractDeepLinkData(Action<string> callback)
        {
            // The handler is attached before checkForNotifications is requested, so a notification
            // reported by that check can reach it.
            GoogleCloudMessagingManager.notificationReceivedEvent +=
                objects =>
                {
                    try
                    {
                        // Only the first key equal to the constant by ordinal comparison is used.
                        // A non-string value, malformed JSON, or JSON that deserializes to null
                        // throws, and the exception is logged below instead of reaching the
                        // callback.
                        foreach (var kvp in objects)
                            if (kvp.Key.Equals(EXTRA_DATA_KEY, StringComparison.Ordinal))
                            {
                                var extraDataStr = (string) kvp.Value;
                                var notificationData = JsonUtil.Deserialize<NotificationData>(extraDataStr);
                                callback.SafeInvoke(notificationData.Id);
                                break;
                            }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                };

            GoogleCloudMessaging.checkForNotifications();
        }

        public class NotificationData
        {
            public string Id;

            public override string ToString()
            {
                var builder = new StringBuilder();
                builder.AppendLine("[NotificationData]");
                builder.AppendLine("Id: " + Id);
                return builder.ToString();
            }
        }

        private const string EXTRA_DATA_KEY = "notificationData";
    }
}
