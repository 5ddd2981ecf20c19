/*
 * Tracks the gold bucket that completed islands fill, and drives buying worker pirates for those
 * islands. Awake reads the feature flag. Start checks the unlock level and then either runs
 * Initialize or waits for OnReachedNewIsland to pass LockLevel. Initialize subscribes to
 * player-state and spin events and polls UpdateContinuousData every second; polling reads amount
 * and capacity from CompletedIslandsDataManager and raises UI events, with once-only latches for
 * the claim threshold and the full bucket that a successful claim resets. Claims and pirate
 * purchases are server requests whose callbacks update the data manager, raise success or failure
 * events and refresh the affordable-pirate notification.
 */
using System;
using Assets.Scripts.Web_Service;
using MideRel;
using MideRel.Logs;
using MideRel.Extensions;
using PirateKings.Game.Events;
using UnityEngine;

/// <summary>
/// Handles the collect from water mines.
/// </summary>
public class IslandCashCollector : JellySingleton<IslandCashCollector, IslandCashCollector>
{
    #region Events

    public event Action<float> UpdateGoldPercentage;
    public event Action<int> UpdateGoldAmount;
    public event Action PurchasedPirateSuccess;
    public event Action PurchasedPirateFail;
    public event Action<int> ClaimGoldSuccess;
    public event Action ClaimGoldFailed;
    public event Action<bool> ChangedLockState;
    public event Action<bool> GoldPassedClaimThreshold;
    public event Action ReachedMaxGoldCapacity;

    #endregion

    #region Constants

    /// <summary>
    /// Claiming needs strictly more gold than this.
    /// </summary>
    private const int CLAIM_THRESHOLD = 100;

    #endregion

    #region Properties

    public bool IsEnabled { get; private set; }
    public bool IsLocked { get; private set; }
    public int LockLevel { get; private set; }
    public bool RanStart { get; private set; }
    public int BucketLevel { get { return 1; } }

    /// <summary>
    /// Refreshes amount and capacity before comparing, so reading it can raise
    /// GoldPassedClaimThreshold(false) as a side effect; true only on exact equality with capacity.
    /// </summary>
    public bool HasMaxGold
    {
        get
        {
            UpdateGoldData();
            return CurrentGoldAmount == _currentGoldCapacity;
        }
    }

    public bool CanClaim
    {
        // Strict comparison: 100 gold gives false, 101 gives true.
        get { return CurrentGoldAmount > CLAIM_THRESHOLD; }
    }

    public float GoldPercentage
    {
        get
        {
            // A zero capacity returns 0 instead of dividing; 250 gold of 1000 capacity gives 0.25.
            return _currentGoldCapacity == 0 ? 0 : (float)CurrentGoldAmount / _currentGoldCapacity;
        }
    }

    public int CurrentGoldAmount
    {
        get { return _currentGoldAmount; }
    }

    #endregion

    #region Fields

    private int _currentGoldAmount;
    private int _currentGoldCapacity;
    private int _islandLevel;
    private bool _isInit;
    private bool _waitingForServerResponse;          //don't allow multiple sends at the same time
    /// <summary>
    /// Once-only latches for the threshold and full-bucket events; set when the event is raised,
    /// cleared only after a successful claim.
    /// </summary>
    private bool _didFireClaimThresholdEvent;
    private bool _didFireReachedMaxGoldEvent;

    /// <summary>
    /// Set in OnPlayerStateChanged while the wheel or slot machine is spinning, so the notification
    /// refresh waits for that spin to finish.
    /// </summary>
    private bool _needUpdateAfterSpin;
    private bool _needUpdateAfterSlotSpin;

    #endregion

    #region Calculations

    /// <summary>
    /// Gets the rate percentage in comparision with maximum gold rate.
    /// </summary>
    /// <param name="islandIndex">from current island perspective relative to max index</param>
    public int GetRelativeGoldRate(int islandIndex, int islandUpgradeLevel)
    {
        // The index is cast to byte, so it must lie in 0 to 255.
        return CompletedIslandsDataManager.GetRelativeProductionRate((byte)islandIndex, islandUpgradeLevel);
    }

    #endregion

    #region Public Functions

    public override void Init()
    {
    }

    public int GetTotalDailyGoldRate()
    {
        int totalCashRate = CompletedIslandsDataManager.GetTotalCashRate();
        // Hourly rate times 24: 50 per hour gives 1200 per day.
        return totalCashRate * 24; //Completed islands give gold/performance-hour.
    }

    public int GetIslandDailyGoldRate(int islandIndex, int islandUpgradeLevel)
    {
        // Same hourly-to-daily scaling, for one island at the given upgrade level.
        int totalCashRate = CompletedIslandsDataManager.GetIslandProductionRate((byte)islandIndex, islandUpgradeLevel);
        return totalCashRate * 24; //Completed islands give gold/performance-hour.
    }

    public int GetPirateAmount(int islandIndex)
    {
        return CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(islandIndex);
    }

    public int GetGoldCapacity()
    {
        // Same source as _currentGoldCapacity, read directly without updating the cached fields.
        return CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();
    }

    public int GetNextPiratePrice(int islandIndex, int islandUpgradeLevel)
    {
        return CompletedIslandsDataManager.GetUpgradePrice(islandIndex, islandUpgradeLevel);
    }

    #endregion

    #region Buy Pirate Functions

    public void TryUpgradeIsland(int islandLevel)
    {
        // Stored so the response callback knows which island was upgraded; a second call before
        // the response replaces it.
        _islandLevel = islandLevel;
        CkmClient.UpgradeCompletedIsland((byte)islandLevel, OnUpgradeCompletedIslandResponse);

        // Trace logging sits in an empty catch so a logging failure cannot interrupt the request
        // already sent above.
        try
        {
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Going to purchase pirate. Cash before purchase: {0}", CkmClient.LatestPlayerImage.Cash), "Main");
        }
        catch
        {

        }
    }

    private void OnUpgradeCompletedIslandResponse(UpgradeCompleteIslandResponse upgradeCompleteIslandResponse)
    {
        // Count is read before RegisterCompletedIslandLevelUp below, and cashLeft is that price
        // minus current cash: price 500 and cash 300 give 200 passed to the shop check.
        int nextPiratePrice = GetNextPiratePrice(_islandLevel, GetPirateAmount(_islandLevel) + 1);
        int cashLeft = nextPiratePrice - CkmClient.LatestPlayerImage.Cash;
        if (ShopManager.Instance.CheckPurchaseResponse(upgradeCompleteIslandResponse, cashLeft, PopupTrigger.WorkerPirate))
        {
            // Bucket amount and island level are updated before UpdateNotifications so the
            // affordable count uses the new state.
            CompletedIslandsDataManager.UpdateServerCashBucketAmount(upgradeCompleteIslandResponse.CurrentBucketCashAmount);
            CompletedIslandsDataManager.RegisterCompletedIslandLevelUp((byte)_islandLevel);

            //Track buy action for server
            UserTrackingManager userTrackingManager = JellyServiceLocator.UserTrackingManager;
            userTrackingManager.ReportPirateBought();

            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);

            PurchasedPirateSuccess.SafeInvoke();

            try
            {
                // A missing island in the response falls back to level 1, used only in the log
                // text.
                var islandLevel = upgradeCompleteIslandResponse.Island == null ? 1 : upgradeCompleteIslandResponse.Island.Level;
                JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Purchased pirate: Island: {0}, Cash after purchase: {1}", islandLevel, upgradeCompleteIslandResponse.PlayerState.Cash), "Main");
            }
            catch (Exception e)
            {
                JellyLog.Log("Error while trying to write a tracelog: " + e.Message, LogLevelType.Error);
            }
        }
        else if (PurchasedPirateFail != null)
        {
            PurchasedPirateFail();

            JellyServiceLocator.TraceLogManager.WriteEntry("Failed to purchase pirate", "Main");
        }
    }

    #endregion

    #region Initialize

    void Awake()
    {
        // Enabled only when a login response exists and the parameter is not "0"; an absent
        // parameter defaults to "0", leaving the feature disabled.
        IsEnabled = LoginResponseContainer.LoginResponse != null && LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_COMPLETED_ISLANDS_ENABLED, "0") != "0";
    }

    void Start()
    {
        // Set before the early returns, so it reports that Start ran even if it did nothing else.
        RanStart = true;

        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        if (!IsEnabled)
        {
            return;
        }

        IsLocked = CheckFeatureLock();

        // Subscribed even while locked, so reaching a later island can run Initialize through
        // OnReachedNewIsland.
        IslandManager.Instance.OnReachedNewIsland += OnReachedNewIsland;

        // Listeners get the lock state once here, after CheckFeatureLock has set IsLocked and
        // LockLevel.
        if (ChangedLockState != null)
        {
            ChangedLockState(IsLocked);
        }

        if (!IsLocked)
        {
            Initialize();
        }
    }

    bool CheckFeatureLock()
    {
        // Owning any pirate unlocks the feature regardless of island level.
        if (CompletedIslandsDataManager.GetTotalPirateAmount() > 0)
        {
            LockLevel = 0; //Already unlocked.
            return false;
        }

        int lockLevel = LoginResponseContainer.LoginResponse.Variables.completed_island_unlock_level;
        // A negative saved value counts as unset; otherwise the saved level only moves down: saved
        // 5 and server 3 saves 3, saved 3 and server 5 keeps 3.
        if (SaveManager.SavedCompletedIslandsLockLevel < 0  || lockLevel < SaveManager.SavedCompletedIslandsLockLevel)
        {
            SaveManager.SavedCompletedIslandsLockLevel = LockLevel = lockLevel;
        }
        else
        {
            LockLevel = SaveManager.SavedCompletedIslandsLockLevel;
        }

        // Locked while the current level is at or below LockLevel: with LockLevel 3, island 3 is
        // locked and island 4 is not.
        return IslandManager.Instance.PlayerIsland.CurrentLevel <= LockLevel;
    }

    private void Initialize()
    {
        // The guard keeps subscriptions and the repeating poll from being added twice when both
        // Start and OnReachedNewIsland call this.
        if (_isInit)
        {
            return;
        }

        _isInit = true;
        IsLocked = false;
        CkmClient.OnPlayerStateChanged += OnPlayerStateChanged;
        Wheel.Instance.OnFinishSpin += OnFinishSpin;
        SlotMachine.Instance.OnFinishSpin += OnFinishSlotSpin;

        // Invoked by method name, so renaming UpdateContinuousData breaks it; first call
        // immediately, then every second.
        InvokeRepeating("UpdateContinuousData", 0, 1);
    }

    protected override void OnDestroy()
    {
        CkmClient.OnPlayerStateChanged -= OnPlayerStateChanged;
        // The cast uses Unity's overloaded null check, which also treats a destroyed object as
        // null.
        if ((UnityEngine.Object)Wheel.Instance != null)
        {
            Wheel.Instance.OnFinishSpin -= OnFinishSpin;
        }

        if (SlotMachine.Instance != null)
        {
            SlotMachine.Instance.OnFinishSpin -= OnFinishSlotSpin;
        }

        base.OnDestroy();
    }

    #endregion

    #region UpdateData

    private void UpdateContinuousData()
    {
        UpdateGoldData();

        // The latch is set only when there is a subscriber, so a later subscriber can still
        // receive the event.
        if (!_didFireClaimThresholdEvent && CanClaim && GoldPassedClaimThreshold != null)
        {
            _didFireClaimThresholdEvent = true;
            GoldPassedClaimThreshold(true);
        }

        UpdateGoldAmount.SafeInvoke(CurrentGoldAmount);
        UpdateGoldPercentage.SafeInvoke(GoldPercentage);

        // Fires once when the amount exactly equals capacity, until a claim clears the latch.
        if (!_didFireReachedMaxGoldEvent && CurrentGoldAmount == _currentGoldCapacity && ReachedMaxGoldCapacity != null)
        {
            _didFireReachedMaxGoldEvent = true;
            ReachedMaxGoldCapacity();
        }
    }

    public void UpdateGoldData()
    {
        _currentGoldAmount = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
        _currentGoldCapacity = CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();

        // Raised on every refresh while gold is at or below the threshold, which means every poll
        // second.
        if (!CanClaim && GoldPassedClaimThreshold != null)
        {
            GoldPassedClaimThreshold(false);
        }
    }

    #endregion

    #region ClaimFunctions

    public void ClaimGold()
    {
        // A claim already in flight makes further calls do nothing until OnClaimedCompletedIsland
        // clears the flag.
        if (_waitingForServerResponse)
        {
            return;
        }

        _waitingForServerResponse = true;
        CkmClient.ClaimCompletedIsland(OnClaimedCompletedIsland);
    }

    /// <summary>
    /// After removing WaterMinesUpgradeBonus power-up,
    /// it's more complex to calculate how many workers the
    /// player can actually have. In this function you just send
    /// how many the cash he got, and it returns how many workers
    /// he can buy.
    /// </summary>
    public int GetAffordablePirateAmount(int currentIslandLevel)
    {
        if (IsLocked)
        {
            return 0;
        }
        
        int affordables = 0;
        // Visits islands 1 through currentIslandLevel minus 1 and counts islands, not pirates: at
        // level 4 it checks islands 1 to 3 and returns at most 3.
        for (int i = 1; i < currentIslandLevel; i++)
        {
            int yourPirateAmount = GetPirateAmount(i);
            // Islands with 5 or more pirates, or a negative count, are skipped.
            if (yourPirateAmount >= 5 || yourPirateAmount < 0)
            {
                continue;
            }

            int nextPiratePrice = GetNextPiratePrice(i, yourPirateAmount + 1);
            // Strictly cheaper than current cash; a price equal to cash is not counted.
            if (nextPiratePrice < CkmClient.LatestPlayerImage.Cash)
            {
                affordables++;
            }
        }

        return affordables;
    }
    
    private void OnClaimedCompletedIsland(ClaimCompleteIslandsBucketResponse claimCompleteIslandsBucketResponse)
    {
        // Cleared first so the failure returns below also allow a new claim.
        _waitingForServerResponse = false;
        if (claimCompleteIslandsBucketResponse.IsConnectionFailure)
        {
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, 3f);
            ClaimGoldFailed.SafeInvoke();
            return;
        }

        if (!claimCompleteIslandsBucketResponse.IsValid)
        {
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError, false, 3f);
            ClaimGoldFailed.SafeInvoke();
            return;
        }

        // The new server amount is stored before events fire, so listeners reading the data
        // manager see the claimed-down bucket.
        CompletedIslandsDataManager.UpdateServerCashBucketAmount(claimCompleteIslandsBucketResponse.NewBucketAmount);

        AnalyticsManager.LogCashClaim(claimCompleteIslandsBucketResponse.ClaimAmount, GetGoldCapacity());
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyCoinsDrop, false);

        if (ClaimGoldSuccess != null)
        {
            ClaimGoldSuccess(claimCompleteIslandsBucketResponse.ClaimAmount);
        }

        // Latches are reset only inside this check, so without threshold subscribers they stay set
        // after a claim.
        if (GoldPassedClaimThreshold != null)
        {
            GoldPassedClaimThreshold(false);
            _didFireClaimThresholdEvent = false;
            _didFireReachedMaxGoldEvent = false;
        }

        try
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Claimed Completed Island Bucket gold: " + claimCompleteIslandsBucketResponse.ClaimAmount, "Main");
        }
        catch (Exception e)
        {
            JellyLog.Log("Error while trying to write a tracelog: " + e.Message, LogLevelType.Error);
        }
    }
    public void PauseContinuousUpdates(float pauseTime)
    {
        // Restarts the poll with a delay: a pauseTime of 2 gives the first update after 2 seconds,
        // then one per second.
        CancelInvoke("UpdateContinuousData");
        InvokeRepeating("UpdateContinuousData", pauseTime, 1f);
    }

    #endregion

    #region NotificationFunctions
    public void UpdateNotifications(int currentIslandLevel)
    {
        if (!IsEnabled || IsLocked)
        {
            return;
        }

        int affordables = GetAffordablePirateAmount(currentIslandLevel);
        JellyServiceLocator.GameplayEventBus.ReportAvailableMiningPiratesCountChanged(affordables);
    }
    #endregion

    #region ServerCallbacks
    private void OnPlayerStateChanged(Player player)
    {
        // Flags are overwritten on every state change; while either machine spins, the refresh is
        // left to that machine's finish-spin handler.
        _needUpdateAfterSpin = Wheel.Instance.WheelButton.IsSpinning;
        _needUpdateAfterSlotSpin = SlotMachine.Instance.IsSpinning;
        if (!_needUpdateAfterSpin && !_needUpdateAfterSlotSpin)
        {
            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
        }
    }

    private void OnFinishSlotSpin()
    {
        // Refreshes only if the last player-state change happened during a slot spin.
        if (_needUpdateAfterSlotSpin)
        {
            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
        }
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        // Refreshes only if the last player-state change happened during a wheel spin.
        if (_needUpdateAfterSpin)
        {
            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
        }
    }
    #endregion ServerCallbacks


    #region Private Functions

    private void OnReachedNewIsland(int islandLevel)
    {
        // Only islands above LockLevel unlock; because Initialize is guarded, later arrivals just
        // refresh notifications.
        if (islandLevel > LockLevel)
        {
            Initialize();
        }
        else
        {
            return;
        }

        UpdateNotifications(islandLevel);
    }

    private void OnClaimBarFinishedLerp()
    {

    }

    private CKMClient CkmClient
    {
        // Resolved from the service locator on each access, never cached.
        get { return JellyServiceLocator.CkmClient; }
    }

    #endregion

}
