// Stand-in for Google Play Games (GooglePlayGames): a sign-in platform over the engine's local social platform.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>Sign-in always succeeds; reported achievements are kept and listed back; incremented steps are kept in Steps.</summary>
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;
		readonly Local _local = new Local();

		// A new game (a test's) starts signed out.
		static PlayGamesPlatform() { EngineHost.OnReset += () => { _instance = null; Social.Active = new Local(); }; }

		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance => _instance ?? (_instance = new PlayGamesPlatform());
		public readonly Dictionary<string, int> Steps = new Dictionary<string, int>();

		public ILocalUser localUser => _local.localUser;

		/// <summary>Makes this the platform behind UnityEngine.Social.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Log("ReportProgress " + achievementID + " " + progress);
			_local.ReportProgress(achievementID, progress, callback);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Log("IncrementAchievement " + achievementID + " +" + steps);
			int total;
			Steps.TryGetValue(achievementID, out total);
			Steps[achievementID] = total + steps;
			_local.ReportProgress(achievementID, 0.0, callback);
		}

		public void LoadAchievements(Action<IAchievement[]> callback) => _local.LoadAchievements(callback);

		public void ShowAchievementsUI() => Log("ShowAchievementsUI");

		static void Log(string line)
		{
			if (DebugLogEnabled)
			{
				Debug.Log("[PlayGames stand-in] " + line);
			}
		}
	}
}
