// Stand-in for the OsDetector helper: picks the feature flag of the platform the engine reports.
using UnityEngine;

namespace OsDetector
{
	public static class OsDetector
	{
		public static bool IsFeatureEnabledForCurrentPlatform(bool android, bool ios, bool web)
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return android;
				case RuntimePlatform.IPhonePlayer:
					return ios;
				default:
					return web;
			}
		}
	}
}
