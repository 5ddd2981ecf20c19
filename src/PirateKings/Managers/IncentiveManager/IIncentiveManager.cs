/*
 * Rewarded-video manager. PlayVideo takes an optional placement, and events report show failures,
 * closing, and completed views with an int and a SupersonicPlacement. Five Reached...MaxCap flags
 * expose per-placement caps, and counters track videos requested, available and completed and
 * failed requests. Initialize and RegisterGameLoad are separate setup calls.
 */
using System;

namespace PirateKings.Managers.IncentiveManager
{
    public interface IIncentiveManager
    {
        event Action<SupersonicError> RewardedVideoShowFailEvent;
        event Action<bool> RewardedVideoClosed;
        event Action<int, SupersonicPlacement> VideoWatchedCompletely;
        
        bool WasVideoAvilableInSession { get; set; }

        bool IsVideosAvailable { get; }

        bool ReachedSpinBottleRVMaxCap { get; }
        bool ReachedMainscreenRVMaxCap { get; }
        bool ReachedOutOfSpinsRVMaxCap { get; }
        bool ReachedDailyBonusRVMaxCap { get; }
        bool ReachedStealRVMaxCap { get; }
        int VideosCompleted { get; }
        int VideoSpinAward { get; }
        bool IsPlayingVideo { get; }
        int VideoRequestFailures { get; }
        int VideosRequested { get; }
        int VideosAvailable { get; }

        void PlayVideo(string placement = null);
        void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = RewardedVideoPlacementType.None);
        void RegisterGameLoad();
        void Initialize();
        void ResetVideoAnalytics();

    }
}
