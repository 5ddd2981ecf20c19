// Stand-in for the Supersonic (ironSource) ads SDK: a rewarded video is always available and, shown, plays to its reward.
using System;
using UnityEngine;

public class SupersonicPlacement
{
	readonly string _placementName;
	readonly string _rewardName;
	readonly int _rewardAmount;

	public SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
	{
		_placementName = placementName;
		_rewardName = rewardName;
		_rewardAmount = rewardAmount;
	}

	public override string ToString() => _placementName + " : " + _rewardName + " : " + _rewardAmount;
}

public class SupersonicError
{
	/// <summary>
	/// Always null in this stub; in the SDK it gives the error's description text.
	/// </summary>
	public string getDescription() => null;
}

public static class SupersonicEvents
{
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;

	internal static void InitSuccess() => onRewardedVideoInitSuccessEvent?.Invoke();
	internal static void Closed() => onRewardedVideoAdClosedEvent?.Invoke();
	internal static void Rewarded(SupersonicPlacement placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
	internal static void Availability(bool available) => onVideoAvailabilityChangedEvent?.Invoke(available);
}

public interface SupersonicIAgent
{
	void start();
	void onResume();
	void onPause();
	void validateIntegration();
	void initRewardedVideo(string appKey, string userId);
	void showRewardedVideo();
}

public class Supersonic
{
	static readonly SupersonicIAgent _agent = new StandInAgent();

	public static SupersonicIAgent Agent => _agent;

	static void Record(string call)
	{
		Debug.Log("[Supersonic stand-in] " + call);
	}

	/// <summary>Runs one step a frame, so each event comes on a later frame than the one before.</summary>
	static void Chain(params Action[] steps)
	{
		int i = 0;
		Action tick = null;
		tick = () =>
		{
			if (i == steps.Length - 1)
			{
				EngineHost.OnFrame -= tick;
			}
			steps[i++]();
		};
		EngineHost.OnFrame += tick;
	}

	class StandInAgent : SupersonicIAgent
	{
		public void start() => Record("start");
		public void onResume() => Record("onResume");
		public void onPause() => Record("onPause");
		public void validateIntegration() => Record("validateIntegration");

		public void initRewardedVideo(string appKey, string userId)
		{
			Record("initRewardedVideo " + appKey + " " + userId);
			Chain(SupersonicEvents.InitSuccess, () => SupersonicEvents.Availability(true));
		}

		public void showRewardedVideo() => showRewardedVideo("DefaultRewardedVideo");

		public void showRewardedVideo(string placementName)
		{
			Record("showRewardedVideo " + placementName);
			// No ad plays here, and any placement pays one "Virtual Item", where the SDK reports
			// the reward set up for that placement.
			var placement = new SupersonicPlacement(placementName, "Virtual Item", 1);
			Chain(() => SupersonicEvents.Rewarded(placement), SupersonicEvents.Closed);
		}
	}
}
