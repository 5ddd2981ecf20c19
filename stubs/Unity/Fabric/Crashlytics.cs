// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): records what it is given.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static readonly List<string> Calls = new List<string>();

		static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("[Crashlytics stand-in] " + call);
		}

		public static void SetUserIdentifier(string identifier) => Record("SetUserIdentifier " + identifier);
		public static void SetUserName(string name) => Record("SetUserName " + name);
		public static void RecordCustomException(string name, string reason, string stackTrace) => Record("RecordCustomException " + name + ": " + reason);
		/// <summary>Recorded only; the process keeps running.</summary>
		public static void Crash() => Record("Crash");
	}
}
