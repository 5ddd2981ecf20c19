// Stand-in for the Unity engine (UnityEngine.Analytics, Assertions, Profiling): recorded analytics events; the Assertions and Profiling namespaces the scripts import.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public static class Analytics
	{
		// Every custom event sent, in order, for the host and tests to read.
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> SentEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			lock (SentEvents)
				SentEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			Debug.Log("Analytics.CustomEvent " + customEventName + " (" + (eventData?.Count ?? 0) + " values)");
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
	}
}
