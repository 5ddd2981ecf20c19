// Stand-in for the Mixpanel SDK facade: logs what it is given.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Mixpanel
{
	public enum EngageOptions
	{
		set,
		set_once,
		add,
		append,
		union
	}

	public static string Token { get; set; }

	/// <summary>
	/// Nothing leaves the device in this stub, unlike the Mixpanel SDK, which sends tracked calls
	/// to its servers.
	/// </summary>
	static void Record(string call)
	{
		Debug.Log("[Mixpanel stand-in] " + call);
	}

	static string Show(IDictionary<string, object> values)
	{
		var list = new List<string>();
		foreach (var pair in values ?? new Dictionary<string, object>())
		{
			list.Add(pair.Key + "=" + pair.Value);
		}
		return "{" + string.Join(",", list) + "}";
	}

	public static void SendEvent(string eventName, IDictionary<string, object> properties = null, IDictionary<string, object> superProperties = null)
	{
		Record("SendEvent " + eventName + " " + Show(properties) + " " + Show(superProperties));
	}

	public static void SendEngage(EngageOptions option, IDictionary<string, object> properties)
	{
		Record("SendEngage " + option + " " + Show(properties));
	}

	public static void SendTransaction(DateTime time, float amount)
	{
		Record("SendTransaction " + time.ToString("o") + " " + amount);
	}
}
