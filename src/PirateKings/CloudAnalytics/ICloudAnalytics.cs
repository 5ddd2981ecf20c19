namespace PirateKings.CloudAnalytics
{
	/// <summary>
	/// Sends the start-up funnel events to the cloud analytics service.
	/// </summary>
	public interface ICloudAnalytics
	{
		bool IsFeatureOn { get; set; }

		void SendEvent(AbstractCloudAnalyticsEvent eventToLog);

		void AddUpdateSuperProperty(string propertyKey, string propertyValue);
	}
}
