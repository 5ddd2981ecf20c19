// Stand-in for the Unity engine (UnityEngine.Analytics, Assertions, Profiling): recorded analytics events, logging asserts, no-op profiler.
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
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition)
				Debug.LogError("Assertion failed: " + (message ?? "value was false"));
		}

		public static void IsNotNull(object value, string message = null)
		{
			if (value == null || (value is Object o && o == null))
				Debug.LogError("Assertion failed: " + (message ?? "value was null"));
		}
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
