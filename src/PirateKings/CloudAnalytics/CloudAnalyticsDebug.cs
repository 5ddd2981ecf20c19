/*
 * Debug variant: when an event's name matches SaveManager.CloudAnalyticsEventNameToCrash, ignoring
 * case, it clears that setting and forces a Crashlytics crash instead of sending the event. Other
 * events go through the normal send.
 */
using System;
using Fabric.Crashlytics;
using UnityEngine;

namespace PirateKings.CloudAnalytics
{
	public class CloudAnalyticsDebug : CloudAnalytics
	{
		public override void SendEvent(AbstractCloudAnalyticsEvent eventToLog)
		{
			if (eventToLog.Name.Equals(SaveManager.CloudAnalyticsEventNameToCrash, StringComparison.OrdinalIgnoreCase))
			{
				SaveManager.CloudAnalyticsEventNameToCrash = string.Empty;
				Crashlytics.Crash();
				return;
			}
			base.SendEvent(eventToLog);
		}
	}
}
