// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): logs what it is given.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		static void Record(string call)
		{
			Debug.Log("[Crashlytics stand-in] " + call);
		}

		public static void SetUserIdentifier(string identifier) => Record("SetUserIdentifier " + identifier);
		public static void SetUserName(string name) => Record("SetUserName " + name);
		public static void RecordCustomException(string name, string reason, string stackTrace) => Record("RecordCustomException " + name + ": " + reason);
		/// <summary>Logged only; the process keeps running.</summary>
		public static void Crash() => Record("Crash");
	}
}
