/*
 * Registers the device with Google Cloud Messaging and makes the resulting registration id
 * available to coroutines. Initialize subscribes the handlers before calling register, so the
 * result events are caught. The handlers store the outcome in shared state, and GetRegistrationId
 * polls that state.
 */
using System.Collections;
using System.Collections.Generic;
using PirateKingsConfigurationEditor;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class GCMManager 
{
  const float TIMEOUT_SECONDS = 5;
  static string _registrationId;
  
  static bool _didCheckForNotifications;

  public static void Initialize() {
    GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistrationSucceededEvent;
    GoogleCloudMessagingManager.registrationFailedEvent += OnRegistrationFailedEvent;
    GoogleCloudMessagingManager.notificationReceivedEvent += OnNotificationReceivedEvent;

    Register();
  }

  static void Register()
  {
    GoogleCloudMessaging.register(PirateKingsClientMasterConfiguration.Instance.CurrentKeys.GpsAppId);
  }

  static void OnRegistrationFailedEvent(string message) {
    Debug.LogError(string.Format("Failed to register for Google Cloud Messaging. Error: {0}", message));
    // An empty string, rather than null, ends GetRegistrationId's wait loop at once, so callers
    // get an empty id instead of waiting out the timeout.
    _registrationId = string.Empty;
  }

  static void OnRegistrationSucceededEvent(string registrationId) {
    _registrationId = registrationId;
    // The notification check is triggered only on the first successful registration.
    if(!_didCheckForNotifications) {
      _didCheckForNotifications = true;
      GoogleCloudMessaging.checkForNotifications(); 
    }
  }

  static void OnNotificationReceivedEvent(Dictionary<string, object> dictionary) {
  }
  
  public static IEnumerator GetRegistrationId(System.Action<string> callback) {
    float timeOut = Time.time + TIMEOUT_SECONDS;
    // Polls once per frame until an id or a failure is recorded, or until 5 seconds pass; started
    // at Time.time 10, it gives up at 15 and passes null.
    while (_registrationId == null) {
      if (Time.time >= timeOut) {
        break;
      }
      yield return new WaitForEndOfFrame();
    }
    callback(_registrationId);
  }
}
