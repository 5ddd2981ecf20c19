/*
 * Simulates rewarded videos without an ad network. PlayVideo waits through the injected coroutine
 * service, then reports the video as closed and fully watched with a made-up placement. Caps never
 * report reached and availability is always true. The constructor reads the remaining-video count
 * and spin award from the login response, so LoginResponse must be set before construction. Server
 * incentive rewards are shown the same way as in the real manager.
 */
using System;
using MideRel.Extensions;
using MideRel.Logs;
using UnityEngine;
using PirateKings.Framework.Services;

namespace PirateKings.Managers.IncentiveManager
{
    public class FakeIncentiveManager : IIncentiveManager
    {
        /// <summary>
        /// Filled by injection after construction, so PlayVideo works only once injection is done.
        /// </summary>
        [Inject] public ICoroutineService CoroutineService { get; set; }
        
        private const int MESSAGE_SHOW_TIME = 3;
        private int _remainingVideosToday;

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
            // Matches the real manager's reset: requests start at 1 and the other counters at 0.
            VideosRequested = 1;
            VideosCompleted = 0;
            VideoRequestFailures = 0;
        }

        public void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = default(RewardedVideoPlacementType))
        {
            // Only the count is stored; the placement argument is ignored.
            _remainingVideosToday = videosCount;
        }

        public FakeIncentiveManager()
        {
            SetReachedMaxCapAtLogin();
            _remainingVideosToday = LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses;
            VideoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;
        }

        public void PlayVideo(string placement = null)
        {
            IsPlayingVideo = true;
            // After WaitFor with a delay argument of 1, RewardedVideoClosed(true) fires before the
            // completion count rises and VideoWatchedCompletely fires, the same order the real
            // manager uses when a credit arrives.
            CoroutineService.WaitFor(() =>
            {
                IsPlayingVideo = false;
                RewardedVideoClosed.SafeInvoke(true);
                VideosCompleted++;
                var evenData = CreateFakePlacement();
                VideoWatchedCompletely.SafeInvoke(VideosCompleted, evenData);
            }, 1);
        }

        private SupersonicPlacement CreateFakePlacement()
        {
            // Every fake completion reports the same placement name, reward name and an amount of
            // 1.
            var placementName = "Fake placement";
            var rewardName = "Fake reward";
            var rewardAmount = 1;
            var evenData = new SupersonicPlacement(placementName, rewardName, rewardAmount);
            return evenData;
        }

        private void SetReachedMaxCapAtLogin()
        {
            // The remaining count comes from wooden-chest bonuses when the
            // is_wooden_chest_enabled_v277 variable is set, and from video bonuses otherwise.
            var videosEnabled = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;

            if (videosEnabled)
            {
                _remainingVideosToday = LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses;
            }
            else
            {
                _remainingVideosToday = LoginResponseContainer.LoginResponse.RemainingVideoBonuses;
            }
        }

        public void RegisterGameLoad()
        {
            // Rewards already in the login response are shown before subscribing to later server
            // responses.
            if (LoginResponseContainer.LoginResponse != null)
            {
                OnServerResponse(LoginResponseContainer.LoginResponse);
            }

            // Removed before adding, so repeated calls keep a single handler.
            global::MideRel.JellyServiceLocator.CkmClient.OnServerResponse -= OnServerResponse;
            global::MideRel.JellyServiceLocator.CkmClient.OnServerResponse += OnServerResponse;
        }

        private void OnServerResponse(BaseServerResponse serverResponse)
        {
            // Each reward gets one popup and one spin-bar refresh, and all rewards are logged to
            // analytics once.
            if (serverResponse.IncentivizedResults != null && serverResponse.IncentivizedResults.Length > 0)
            {
                foreach (var reward in serverResponse.IncentivizedResults)
                {
                    var messageDetails = new object[] { reward.Amount, reward.Type };
                    JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(serverResponse.PlayerState.Spins);
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.GotIncentiveReward, false, MESSAGE_SHOW_TIME, messageDetails);
                }

                AnalyticsManager.LogIncentiveRewards(serverResponse.IncentivizedResults);
            }
        }

        /// <summary>
        /// Overload taking an int placement; it does nothing.
        /// </summary>
        public void UpdateRemaningVideosToday(int videosCount, int placement = 0)
        {
        }
    }
}
