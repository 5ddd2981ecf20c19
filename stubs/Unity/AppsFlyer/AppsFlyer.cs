// Stand-in for the AppsFlyer SDK facade: logs what it is given.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	static void Record(string call)
	{
		Debug.Log("[AppsFlyer stand-in] " + call);
	}

	public static void setAppsFlyerKey(string key) => Record("setAppsFlyerKey " + key);
	public static void setIsDebug(bool isDebug) => Record("setIsDebug " + isDebug);
	public static void setCollectIMEI(bool collect) => Record("setCollectIMEI " + collect);
	public static void setAppID(string appId) => Record("setAppID " + appId);
	public static void setGCMProjectNumber(string projectNumber) => Record("setGCMProjectNumber " + projectNumber);
	public static void trackAppLaunch() => Record("trackAppLaunch");
	/// <summary>
	/// Always returns the same fixed id, unlike the AppsFlyer SDK, which returns the id it assigned
	/// to this install.
	/// </summary>
	public static string getAppsFlyerId() => "local-appsflyer-id";

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		var values = new List<string>();
		foreach (var pair in eventValues ?? new Dictionary<string, string>())
		{
			values.Add(pair.Key + "=" + pair.Value);
		}
		Record("trackRichEvent " + eventName + " " + string.Join(",", values));
	}

	/// <summary>Logged only: no conversion data is sent back.</summary>
	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		Record("loadConversionData " + callbackObject + " " + callbackMethod + " " + callbackFailedMethod);
	}
}
