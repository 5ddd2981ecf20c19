/*
 * Stands in for the rewarded-video manager with fixed answers. Videos always report available,
 * every max-cap check reports false, and all methods do nothing, so none of its events are raised
 * and its counters stay at their defaults.
 */
using System;
using PirateKings.Managers;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;

public class FakeWebIncentiveManager : IIncentiveManager 
{
    public event Action<bool> RewardedVideoClosed;
    public event Action<int, SupersonicPlacement> VideoWatchedCompletely;
    public event Action<SupersonicError> RewardedVideoShowFailEvent;
    public bool WasVideoAvilableInSession { get; set; }
    public bool IsVideosAvailable => true;
    public bool ReachedMainscreenRVMaxCap => false;
    public bool ReachedOutOfSpinsRVMaxCap => false;
    public bool ReachedDailyBonusRVMaxCap => false;
    public bool ReachedSpinBottleRVMaxCap => false;
    public bool ReachedStealRVMaxCap => false;
    public int VideosCompleted { get; private set; }
    public int VideoSpinAward { get; private set; }
    public bool IsPlayingVideo { get; private set; }
    public int VideoRequestFailures { get; private set; }
    public int VideosRequested { get; private set; }
    public int VideosAvailable { get; private set; }


    public void Initialize()
    {
    }

    public void ResetVideoAnalytics()
    {
    }

    public void PlayVideo(string placement = null)
    {
    }

    public void RegisterGameLoad()
    {
    }
    
    /// <summary>
    /// A one-argument call binds to this overload, since C# prefers the candidate that needs no
    /// default arguments; both overloads do nothing.
    /// </summary>
    public void UpdateRemaningVideosToday(int videosCount)
    {
    }

    public void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = default (RewardedVideoPlacementType))
    {
    }
}
