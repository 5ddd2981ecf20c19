namespace PirateKings.CloudAnalytics
{
	/// <summary>
	/// How an analytics request ended.
	/// </summary>
	public enum ResponseStatusType
	{
		Ok,
		Fail,
		Timeout,
	}
}
