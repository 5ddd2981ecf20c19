/*
 * Wraps rewarded-video ads from SupersonicEvents. The constructor subscribes to the ad callbacks,
 * Initialize starts the plugin and loads per-placement caps from the login response, and PlayVideo
 * shows an ad. The credit and close callbacks together decide whether VideoWatchedCompletely
 * fires. Because the credit may arrive after the close, a close without credit starts a timed wait
 * before RewardedVideoClosed reports the outcome. Counters for requests, completions and
 * availability failures feed VideosAvailable, and RegisterGameLoad shows server-granted incentive
 * rewards as popups.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using MideRel.Utils;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;

public class IncentiveManager : IIncentiveManager
{
    private const int MESSAGE_SHOW_TIME = 3;

    /// <summary>
    /// Global cap shared by the placements. It is clamped into every per-placement count at login
    /// and lowered by one on each UpdateRemaningVideosToday call.
    /// </summary>
    private int _remainingRVLimit;
    private int _remainingMainscreenRV;
    private int _remainingOutOfSpinsRV;
    private int _remainingDailyBonusRV;
    private int _remainingSpinBottleRV;
    private int _remainingStealRV;
    private bool _gotVideoCompletedCallback;
    private bool _initPlugin;
    private int _videoSpinAward;
    /// <summary>
    /// Placement reported by the last credit callback; it is cleared at each PlayVideo and passed
    /// on with VideoWatchedCompletely.
    /// </summary>
    private SupersonicPlacement _lastPlacementData;
    /// <summary>
    /// Seconds to wait after a close without credit; 2 until Initialize sets it to 3.
    /// </summary>
    private float _videoFailTimeout = 2.0f;

    public event Action<SupersonicError> RewardedVideoShowFailEvent;
    public event Action<bool> RewardedVideoClosed;
    public event Action<int, SupersonicPlacement> VideoWatchedCompletely;
    public bool IsVideosAvailable { get; private set; }
    /// <summary>
    /// Unlike the other caps, the spin-bottle check ignores the global limit after login and only
    /// sees it through the clamp in SetReachedMaxCapAtLogin.
    /// </summary>
    public bool ReachedSpinBottleRVMaxCap => _remainingSpinBottleRV <= 0;
    /// <summary>
    /// Example: with 3 mainscreen videos left but a global limit of 0, this still reports the cap
    /// reached.
    /// </summary>
    public bool ReachedMainscreenRVMaxCap => _remainingMainscreenRV <= 0 || !(_remainingRVLimit > 0);
    public bool ReachedOutOfSpinsRVMaxCap => _remainingOutOfSpinsRV <= 0 || !(_remainingRVLimit > 0);
    public bool ReachedDailyBonusRVMaxCap => _remainingDailyBonusRV <= 0 || !(_remainingRVLimit > 0);
    public bool ReachedStealRVMaxCap =>  _remainingStealRV <= 0 || !(_remainingRVLimit > 0);
    public bool IsPlayingVideo { get; private set; }
    public int VideoSpinAward => _videoSpinAward;
    public bool WasVideoAvilableInSession { get; set; }
    public int VideosRequested { get; private set; }
    public int VideosCompleted { get; private set; }
    public int VideoRequestFailures { get; private set; }
    /// <summary>
    /// Example: 4 requested and 6 failures give Math.Max(0, -2) = 0 rather than a negative count.
    /// </summary>
    public int VideosAvailable => Math.Max(0, VideosRequested - VideoRequestFailures);

    public IncentiveManager()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RVInitSuccess;
        SupersonicEvents.onRewardedVideoInitFailEvent += RVInitFail;
        SupersonicEvents.onVideoAvailabilityChangedEvent += AreVideosAvailable;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RVAdCredited;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RVDidClose;
    }

    public void ResetVideoAnalytics()
    {
        VideosRequested = 1;    // 1 here is the one already been played in order to initialize the equation concise 
        VideosCompleted = 0;
        VideoRequestFailures = 0;
    }

    public void Initialize()
    {
        // The plugin is started only on the first call. The rewarded-video setup, caps, spin award
        // and timeout are redone on every call, and all of them need LoginResponse to be set.
        if (!_initPlugin)
        {
            _initPlugin = true;
            SupersonicJellyProxy.InitializePlugin();
        }

        SupersonicJellyProxy.InitializeRewardedVideo();

        SetReachedMaxCapAtLogin();

        _videoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;

        _videoFailTimeout = 3.0f;
    }

    private void SetReachedMaxCapAtLogin()
    {
        var data = LoginResponseContainer.LoginResponse;

        _remainingRVLimit = data.Variables.rewarded_videos_limit;
        // Each per-placement count is clamped to the global limit. Example: with
        // rewarded_videos_limit 5 and 8 remaining bottle videos, _remainingSpinBottleRV becomes 5.
        _remainingSpinBottleRV = Mathf.Min((int) data.RemainingVideoBonuses, _remainingRVLimit);
        _remainingMainscreenRV = Mathf.Min((int)data.RemainingWoodenChestBonuses, _remainingRVLimit);
        _remainingOutOfSpinsRV = Mathf.Min((int)data.RemainingOutOfSpinsWoodenChestBonuses, _remainingRVLimit);
        _remainingDailyBonusRV = Mathf.Min((int)data.RemainingSlotWoodenChestBonuses, _remainingRVLimit);
        _remainingStealRV = Mathf.Min((int)data.RemainingStealHintRVCap, _remainingRVLimit);
    }

    public void RegisterGameLoad() // to be called as soon as the game enters Gameplay or another scene
    {
        // Rewards already present in the login response are shown before subscribing, so they are
        // shown even if they came before this call.
        if (LoginResponseContainer.LoginResponse != null)
        {
            OnServerResponse(LoginResponseContainer.LoginResponse);
        }

        // Removed before adding, so repeated calls keep a single handler.
        JellyServiceLocator.CkmClient.OnServerResponse -= OnServerResponse;
        JellyServiceLocator.CkmClient.OnServerResponse += OnServerResponse;
    }

    private void OnServerResponse(BaseServerResponse serverResponse)
    {
        // Each reward refreshes the spin bar and shows its own popup with its amount and type,
        // while analytics logs the whole array once.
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

    public void PlayVideo(string placement = null)
    {
        JellyLog.Log("Incentive Manager playing video");
        IsPlayingVideo = true;
        JellySingletonHolder<AudioManager, AudioManager>.Instance.TurnOffMusic();
        // Clearing the credit flag and placement before showing keeps a credit from an earlier
        // video from counting for this one.
        _gotVideoCompletedCallback = false;
        _lastPlacementData = null;

        SupersonicJellyProxy.ShowVideo();
    }

    private void RVDidClose()
    {
        JellyLog.Log("Got Incentive manager callback for video end");
        IsPlayingVideo = false;
        // Every close counts as a request, on top of the 1 set by ResetVideoAnalytics.
        VideosRequested = VideosRequested + 1;

        // some video networks in supersonic (namely ironsource) tell us that video completed, before they actually did in this callback
        if (_gotVideoCompletedCallback)
        {
            RewardedVideoClosed.SafeInvoke(true);
            ReportVideoWatchedCompletely();
        }
        else
        {
            Debugger.Log("Returned from video, starting timeout");
            // wait some time until the start video callback to know if watched completely or not
            JBMonoHelper.HelperGameObject.StartCoroutine(VideoTimeOut());
        }
    }

    /// <summary>
    /// Polls once per frame until Time.time passes the deadline, then reports based on whether a
    /// credit arrived meanwhile. Example: a close at 100 s with a 3 s timeout waits until 103 s,
    /// and a credit at 101.5 s makes it report true and count the completion.
    /// </summary>
    IEnumerator VideoTimeOut()
    {
        var timeout = Time.time + _videoFailTimeout;
        while (Time.time < timeout)
        {
            yield return null;
        }
        if (_gotVideoCompletedCallback)
        {
        RewardedVideoClosed.SafeInvoke(true);
        ReportVideoWatchedCompletely();
        }
        else
        {
            RewardedVideoClosed.SafeInvoke(false);
        }
    }

    private void VideoTimedOut()
    {
        if (_gotVideoCompletedCallback)
        {
            RewardedVideoClosed.SafeInvoke(true);
            ReportVideoWatchedCompletely();
        }
        else
        {
            RewardedVideoClosed.SafeInvoke(false);
        }
    }

    /// <summary>
    /// The completion count is raised before the event fires, so subscribers receive the new total
    /// along with the credited placement.
    /// </summary>
    private void ReportVideoWatchedCompletely()
    {
        VideosCompleted = VideosCompleted + 1;
        VideoWatchedCompletely.SafeInvoke(VideosCompleted, _lastPlacementData);
    }

    private void RVAdCredited(SupersonicPlacement result)
    {
        _gotVideoCompletedCallback = true;
        _lastPlacementData = result;
    }

    public void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = default(RewardedVideoPlacementType))
    {
        // Only the matched placement's count is replaced; the other counts keep their values.
        switch (placement)
        {
            case RewardedVideoPlacementType.MainscreenRV:
                _remainingMainscreenRV = videosCount;
                break;

            case RewardedVideoPlacementType.BottleRV:
                _remainingSpinBottleRV = videosCount;
                break;

            case RewardedVideoPlacementType.DailyBonusRV:
                _remainingDailyBonusRV = videosCount;
                break;

            case RewardedVideoPlacementType.OutOfSpinsRV:
                _remainingOutOfSpinsRV = videosCount;
                break;

            case RewardedVideoPlacementType.StealRV:
                _remainingStealRV = videosCount;
                break;
            
            default:
                Debugger.Log("Not Valid placement");
                break;
        }

        // The global limit drops by one on every call, including an unknown placement. Example:
        // with a limit of 2, two calls bring it to 0, and every cap check except spin bottle then
        // reports reached.
        _remainingRVLimit--;

        JellyServiceLocator.GameplayEventBus.ReportUpdateRemaningVideosToday();
    }

    private void AreVideosAvailable(bool isAvailable)
    {
        Debugger.Log("Supersonic: Are videos available: " + isAvailable);
        if (!isAvailable)
        {
            // Each false availability report counts as a request failure, which lowers
            // VideosAvailable.
            VideoRequestFailures = VideoRequestFailures + 1;
        }

        IsVideosAvailable = isAvailable;
    }

    private void RVInitFail(SupersonicError error)
    {
        Debugger.Log("Supersonic: got callback fail: " + error.getDescription());
        // An init failure marks videos unavailable and forwards the error to
        // RewardedVideoShowFailEvent subscribers.
        IsVideosAvailable = false;
        RewardedVideoShowFailEvent.SafeInvoke(error);
    }

    private void RVInitSuccess()
    {
        Debugger.Log("Supersonic: got callback success");
    }

    private void OnDisable()
    {
        // Detaches the same five handlers the constructor attached.
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RVInitSuccess;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RVInitFail;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= AreVideosAvailable;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RVAdCredited;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RVDidClose;
    }
}
