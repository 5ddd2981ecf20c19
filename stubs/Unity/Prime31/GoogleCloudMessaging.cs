// Stand-in for Prime31's Google Cloud Messaging plug-in: registration hands back a local id on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleCloudMessagingManager
{
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;
	public static event Action<Dictionary<string, object>> notificationReceivedEvent;

	internal static void RaiseRegistered(string id) => registrationSucceededEvent?.Invoke(id);
}

public static class GoogleCloudMessaging
{
	/// <summary>The id handed back by register.</summary>
	public static string RegistrationId { get; set; } = "local-gcm-" + Guid.NewGuid().ToString("N");

	static void Record(string call)
	{
		Debug.Log("[GCM stand-in] " + call);
	}

	public static void register(string senderId)
	{
		Record("register " + senderId);
		EngineHost.Post(() => GoogleCloudMessagingManager.RaiseRegistered(RegistrationId));
	}

	/// <summary>No notifications are ever waiting.</summary>
	public static void checkForNotifications() => Record("checkForNotifications");
}
