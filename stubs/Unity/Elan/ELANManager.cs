// Stand-in for ELAN (local Android notifications): logs what it is given.
using UnityEngine;

public static class ELANManager
{
	static int _nextId;

	static void Record(string call)
	{
		Debug.Log("[ELAN stand-in] " + call);
	}

	public static int SendNotification(string title, string message, string id, long delaySeconds)
	{
		Record("SendNotification " + id + " in " + delaySeconds + "s: " + title + " - " + message);
		return ++_nextId;
	}

	public static void CancelAllNotifications() => Record("CancelAllNotifications");
	public static void FinalizePlayerPrefChanges() => Record("FinalizePlayerPrefChanges");
}
