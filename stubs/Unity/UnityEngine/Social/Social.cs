// Stand-in for the Unity engine (UnityEngine.Social, UnityEngine.SocialPlatforms): a local platform that signs in and keeps achievements in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
	public static class Social
	{
		// A plug-in (e.g. Google Play Games) replaces this on activation.
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser => Active.localUser;
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
	}

	// The local platform: sign-in always succeeds; achievements live in memory.
	public class Local : ISocialPlatform
	{
		readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();

		public ILocalUser localUser { get; } = new LocalUser();

		/// <summary>
		/// In this stub, progress is recorded and the callback gets true even before Authenticate
		/// has run, unlike Unity's Local platform, which refuses the report and passes false until
		/// the local user is signed in.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			lock (_achievements)
			{
				if (!_achievements.TryGetValue(achievementID, out var a))
					_achievements[achievementID] = a = new Achievement { id = achievementID };
				a.percentCompleted = Math.Max(a.percentCompleted, progress);
			}
			callback?.Invoke(true);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] list;
			lock (_achievements)
				list = _achievements.Values.Cast<IAchievement>().ToArray();
			callback?.Invoke(list);
		}

		public void ShowAchievementsUI() => Debug.Log("Social: achievements UI shown");
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		public string id { get; set; } = "local-player";
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback?.Invoke(true);
		}
	}

	public class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed => percentCompleted >= 100.0;
		public bool hidden { get; set; }
	}
}
