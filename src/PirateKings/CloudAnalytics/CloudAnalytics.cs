/*
 * Sends events to Unity Analytics as custom events, adding the shared super properties to each
 * one, but only while IsFeatureOn is set. An exception during the send is logged as an error
 * instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine.Analytics;

namespace PirateKings.CloudAnalytics
{
	public class CloudAnalytics : ICloudAnalytics
	{
		private readonly IDictionary<string, object> _superProperties = new Dictionary<string, object>();
		public bool IsFeatureOn { get; set; }

		public void Initialize(string baseServerAddress)
		{         
		}

		public void ChangeAnalyticsServerAddress(string newAddress)
		{
		}

		public virtual void SendEvent(AbstractCloudAnalyticsEvent eventToLog)
		{
			if (!IsFeatureOn)
			{                
				return;
			}

			try
			{
				eventToLog.Properties.AddRange(_superProperties);
				AnalyticsResult result = Analytics.CustomEvent(eventToLog.Name, eventToLog.Properties);
				Debugger.Log("[CloudAnalytics]::SendEvent -> Result: " + result, Debugger.LogLevelType.Log);
			}
			catch(Exception ex)
			{
				Debugger.Log("[CloudAnalytics]::SendEvent -> Exception thrown: " + ex, Debugger.LogLevelType.Error);
			}
		}

		public void AddUpdateSuperProperty(string propertyKey, string propertyValue)
		{
			// Reusing a key overwrites its value; values are stored as strings.
			_superProperties[propertyKey] = propertyValue;
		}
	}
}
