// Stand-in for ELAN (local Android notifications): records what it is given.
using System.Collections.Generic;
using UnityEngine;

public static class ELANManager
{
	public static readonly List<string> Calls = new List<string>();
	static int _nextId;

	static void Record(string call)
	{
		Calls.Add(call);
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
