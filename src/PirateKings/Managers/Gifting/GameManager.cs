/*
 * Runs the main game session once a login response is stored, and tracks gift data and selectable
 * gift recipients. The Init step loads saved prefs and starts the Initialize coroutine, which
 * copies player counters, sets up subsystems in a fixed order across several frames, and hooks
 * wheel, news and server events. From then on, the handlers keep Spins in step with server
 * responses, credit regenerated spins on a one-second timer, and play live attack and steal news.
 * On resume after a long enough pause, on losing sync, and on Facebook connect or logout, control
 * goes back to the preloader scene. GiftDataManager mirrors the server's new-gifts flag from the
 * same client's responses, and GiftFriend sorts and filters players for gift sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.GUI.Side_Menu;
using Assets.Scripts.Web_Service;
using Fabric.Crashlytics;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.CloudAnalytics.EventTypes;
using PirateKings.Framework.Services;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Gifting;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Managers.TraceLog;
using UniRx;
using UnityEngine;
using StatisticsManager = Assets.Scripts.GUI.Side_Menu.StatisticsManager;
using PirateKings.Game.Gameplay;

public class GameManager : JellySingleton<GameManager, GameManager>
{
    /// <summary>
    /// Passed as the timeout to WaitUntilLoginResponseIsProcessed in Initialize; news processing
    /// and session logging wait on that call.
    /// </summary>
    public const float APPSFLYER_LOGIN_PROCESSING_TIMEOUT_SECONDS = 5;

    #region Members

    /// <summary>
    /// Compared on resume in OnApplicationPause. A pause of 4.9 minutes restarts the analytics
    /// session, while 5.0 minutes or more calls Relogin.
    /// </summary>
    public float MinPauseMinutesReconnect = 5;

    /// <summary>
    /// Delay used by RegisterCKRefresh. Each call cancels the pending RefreshTalviVo and schedules
    /// a new one, so every call restarts the 600-second countdown.
    /// </summary>
    public float TalviVoRefreshTimeSeconds = 600f;

    public SimplePlayer PlayerMetadata;

    /// <summary>
    /// Absolute local time when the next regenerated spin is due, kept in whole seconds.
    /// UpdateNextSpinClaimTime sets it, and UpdateTimeToSpinClaim moves it forward by
    /// NextSpinSeconds for each spin it credits.
    /// </summary>
    private DateTime _nextSpinReceiveTime;

    [HideInInspector]
    public int Shields;

    [HideInInspector]
    public int _spins;

    [HideInInspector]
    public int Cash;

    /// <summary>
    /// Written only when the app pauses. It is meaningful on resume only after a pause event has
    /// set it.
    /// </summary>
    private DateTime _pauseTime;

    public bool CanUseCheat;

    /// <summary>
    /// Written by BeginStealSequence each time a steal transition starts.
    /// </summary>
    public bool StealForcedAfterDisconnection;

    /// <summary>
    /// Set false before the player island is requested and true in its completion callback.
    /// WaitForIslandReady polls it once per frame.
    /// </summary>
    private bool _playerIslandIsReady;

    /// <summary>
    /// Shared zero-length particle array, reusable wherever an empty particle buffer is needed.
    /// </summary>
    public readonly ParticleSystem.Particle[] EmptyParticles = new ParticleSystem.Particle[0];

    #endregion
    #region Events
    /// <summary>
    /// Raised near the end of Initialize, after the decal coroutine completes and the app-open
    /// report is sent. It carries the login response that was used.
    /// </summary>
    public event Action<LoginResponse> LoggedIn;

    /// <summary>
    /// Raised by UpdateTimeToSpinClaim once per regeneration interval it processes while SpinBar
    /// exists, with the count after any credit.
    /// </summary>
    public event Action<int> SpinsChanged;

    #endregion
    #region Indicators

    /// <summary>
    /// Becomes true right after completed-island data is set, before Initialize first yields.
    /// OnApplicationPause ignores pauses until then.
    /// </summary>
    public bool IsInit { get; private set; }

    #endregion
    #region Properties

    /// <summary>
    /// Time left until the next spin, recomputed every second by UpdateTimeToSpinClaim. It can stay
    /// negative if SpinBar was missing on that tick.
    /// </summary>
    public TimeSpan NextSpinTime { get; set; }

    /// <summary>
    /// Built with "N0": group separators, no decimals, current culture. For example, 1500 becomes
    /// "1,500" under an English culture, and the formatted variant below becomes "+1,500".
    /// </summary>
    public string InviteSpinBonus { get; private set; }

    public string InviteSpinBonusFormatted { get; private set; }

    public int Spins
    {
        get { return _spins; }
        set { _spins = value; }
    }

    #endregion
    #region Unity Base Functions

    /// <summary>
    /// Without a stored login response nothing can be built, so the preloader scene is loaded and
    /// the rest of Init is skipped. Otherwise saved prefs are loaded before the Initialize
    /// coroutine starts. That coroutine later reads SaveManager values such as
    /// FirstTimeServerLanguage. Cheats are enabled in the editor or in a development configuration.
    /// </summary>
    public override void Init()
    {
        if (LoginResponseContainer.LoginResponse == null)
        {
            Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
            return;
        }
        SaveManager.LoadPlayerPrefs();

        StartCoroutine(Initialize(LoginResponseContainer.LoginResponse));

        if (Application.isEditor || PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.IsDevelopment)
        {
            CanUseCheat = true;
        }

        //Setting Fast Switch For FB
        FBExtention.SetFastSwitch(false);

        // The handler replays each news batch, plays live attack and steal effects, and writes the
        // batch to the trace log.
        NewsManager.Instance.OnProcessNews += OnProcessNewsCallback;
    }

    #endregion

    #region Regular Functions

    /// <summary>
    /// Also started by OnServerLoginComplete. Steps before the first yield run in the same frame:
    /// state copy, subsystem init, wheel hooks, language and analytics. The coroutine then waits on
    /// AppsFlyer before news and session logging. It yields single frames before the tutorial and
    /// before the server hooks. It waits on the island shop update and on the decal load before
    /// raising LoggedIn.
    /// </summary>
    private IEnumerator Initialize(LoginResponse loginResponse)
    {
        Crashlytics.SetUserIdentifier(loginResponse.Key);
        Crashlytics.SetUserName(loginResponse.PlayerMetaData.Name);

        LoginTimeAnalyticsStampper.StampLoadingTime();

        JellyServiceLocator.PirateKingsFacebook.SetFriendsScores(JellyServiceLocator.FriendsManager.Friends.ToArray());

        // Counters come straight from the login state. From here on, Spins changes only through
        // server responses and the regeneration timer.
        PlayerMetadata = loginResponse.PlayerMetaData;
        Shields = loginResponse.PlayerState.Shields;
        Spins = loginResponse.PlayerState.Spins;
        InviteSpinBonus = loginResponse.Variables.invite_spins_amount_bonus.ToString("N0");
        InviteSpinBonusFormatted = string.Format("+{0}", InviteSpinBonus);


        CompletedIslandsDataManager.Init(loginResponse.CompletedIslandEconomies,
            loginResponse.CompletedIslandsROIDays, loginResponse.CompletedIslandsData,
            loginResponse.CurrentBucketCashAmount);

        // Set before the first yield, so a pause during the remaining asynchronous steps is
        // already handled by OnApplicationPause.
        IsInit = true;

        ShopManager.Instance.Initialize();
        AtlasManager.Instance.Initialize();

        // Setting saved profile settings + tf of current attacking islands
        GUIManager.Instance.LoadProfileSettings();

        // slot machine spin multipliers
        SlotMachine.Instance.OnLoggedIn(loginResponse);

        // A steal result restarts the refresh countdown. The end of each spin checks the client's
        // latest player image for zero spins.
        JellySingletonHolder<IWheel, Wheel>.Instance.WheelButton.OnReceivedSpinResult += OnReceivedSpinResult;
        JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;

        SetLanguage();

        AnalyticsManager.Init(loginResponse);

        AppsFlyerTrackerCallbacks appsFlyerCallbacks = JellyServiceLocator.AppsFlyerCallbacks;
        // Bounded by APPSFLYER_LOGIN_PROCESSING_TIMEOUT_SECONDS. News from the login response is
        // processed only after this wait returns.
        yield return appsFlyerCallbacks.WaitUntilLoginResponseIsProcessed(APPSFLYER_LOGIN_PROCESSING_TIMEOUT_SECONDS);

        NewsManager.Instance.ProcessNews(loginResponse.News, false);
        AnalyticsManager.LogSession();

        // Spreads initialization over frames; the tutorial starts one frame after the session is
        // logged.
        yield return null;

        TutorialManager.Instance.Initialize();

        yield return null;

        // Server event handlers are attached only from this point. Responses or failures raised
        // earlier in initialization are not seen by these handlers.
        CkmClient.OnCompleteConnectionFailure += OnCompleteConnectionFailure;

        CkmClient.OnServerResponse += OnServerResponse;

        CkmClient.OnOutOfSync += OutOfSync;

        JellySingletonHolder<IWheel, Wheel>.Instance.AdjustToIsland(loginResponse.Island, new WheelEconomy(loginResponse.WheelEconomy), true);

        JellySingletonHolder<IWheel, Wheel>.Instance.SpinBar.Initialize(loginResponse);

        // Reset before the island request, so a second run of Initialize waits for the new island
        // rather than an earlier one.
        _playerIslandIsReady = false;
        IslandManager.Instance.InitializePlayerIsland(loginResponse.Island, () => _playerIslandIsReady = true);

        IslandManager.Instance.UpdateShopPrices(loginResponse.IslandShopPrice);

        // Starts the one-second spin timer from the server's seconds-until-next-spin value.
        UpdateNextSpinClaimTime(loginResponse.NextSpinClaimSeconds);

        // Starts the recurring refresh countdown. It restarts after steal results and reschedules
        // itself when it fires.
        RegisterCKRefresh();

        AttackMenu.Instance.UpdateFriendsList(JellyServiceLocator.FriendsManager.Friends.ToArray(), true);

        GUIManager.Instance.InitVisual(loginResponse.PlayerMetaData.Name, loginResponse.PlayerState);

        // The shop update coroutine finishes before cash-collector notifications, statistics and
        // power-ups are set up.
        yield return StartCoroutine(IslandShop.Instance.UpdateShop(loginResponse.Island, false));

        IslandCashCollector.Instance.UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);

        StatisticsManager.Instance.UpdateStatistics(loginResponse.Statistics);

        if (SpinBar.Instance != null)
        {
            JellySingletonHolder<IWheel, Wheel>.Instance.SpinBar.Initialize(loginResponse);
        }

        // Power-up activation, analytics and trace logging run only when the server variable
        // enables power-ups.
        if (loginResponse.Variables.powerups_enabled)
        {
            JellyServiceLocator.PowerupManager.ActivatePurchasedPowerUps();

            AnalyticsManager.GetPowerUPs();

            TraceLogPowerupsOnLogIn();
        }
        if (loginResponse.IsConnectedToFacebook)
        {
            AchievementManager.OnFBConnect();
        }

        // StartWaitForIslandReadyCoroutine is passed in as the decal callback, and GameMidLoad is
        // shown once the island flag is set. LoggedIn below waits on the decal coroutine, not on
        // the island.
        yield return StartCoroutine(ExternalDecalManager.LoadDecals(StartWaitForIslandReadyCoroutine));

        JellyServiceLocator.UserTrackingManager.ReportAppOpen();

        if (LoggedIn != null)
            LoggedIn(loginResponse);


        JellyServiceLocator.CloudAnalytics.SendEvent(new GameLoadedEvent());
    }

    /// <summary>
    /// Writes one trace line with the active state of four power-up types. A power-up the manager
    /// doesn't return is reported as False.
    /// </summary>
    private void TraceLogPowerupsOnLogIn()
    {
        IPowerupManager powerupManager = JellyServiceLocator.PowerupManager;

        bool cashMultiActive = IsPowerupActive(powerupManager, PowerupType.CashMultiplier);
        bool speedActive = IsPowerupActive(powerupManager, PowerupType.MinersSpeed);
        bool spinCapActive = IsPowerupActive(powerupManager, PowerupType.SpinCap);
        bool spinRegActive = IsPowerupActive(powerupManager, PowerupType.SpinRegeneration);

        string msg = string.Format("Powerups: " +
                                   "CashMultiplier - {0}, " +
                                   "MinersSpeed - {1}, " +
                                   "SpinCap - {2}, " +
                                   "SpinRegenration - {3}",
                                   cashMultiActive,
                                   speedActive,
                                   spinCapActive,
                                   spinRegActive);

        JellyServiceLocator.TraceLogManager.WriteEntry(msg, Log2Categories.Main);
    }

    /// <summary>
    /// A null power-up counts as inactive, so missing types never throw here.
    /// </summary>
    private static bool IsPowerupActive(IPowerupManager powerupManager, PowerupType powerupType)
    {
        var multiPowerUp = powerupManager.GetPowerUp(powerupType);
        return 
            multiPowerUp != null 
                && multiPowerUp.IsActive;
    }

    private void StartWaitForIslandReadyCoroutine()
    {
        // GameMidLoad is looked up only when the callback runs, after the island is ready.
        StartCoroutine(WaitForIslandReady(() => FindObjectOfType<GameMidLoad>().Show()));
    }

    /// <summary>
    /// Has no timeout. It yields every frame until the flag is set or the coroutine is stopped
    /// along with this object.
    /// </summary>
    private IEnumerator WaitForIslandReady(Action callback)
    {
        while (!_playerIslandIsReady)
        {
            yield return null;
        }

        callback.SafeInvoke();
    }

    /// <summary>
    /// Passes the localization feature flag and the saved first-time flag to the language manager.
    /// It then logs the resulting saved language and clears the first-time flag, so later logins
    /// pass false.
    /// </summary>
    private static void SetLanguage()
    {
        bool isLocalizationFeatureFlagOn = LoginResponseContainer.LoginResponse.Variables.localization_enabled;
        bool needsToSetServerLanguage = SaveManager.FirstTimeServerLanguage;
        JellyServiceLocator.LanguageManager.SetDeviceLanguageByFeatureFlag(isLocalizationFeatureFlagOn, needsToSetServerLanguage);

        LanguageAtLoginTracelog();
        SaveManager.FirstTimeServerLanguage = false;
    }

    private static void LanguageAtLoginTracelog()
    {
        string msg = string.Format("Language switched to: {0}", SaveManager.SavedLanguage);
        JellyServiceLocator.TraceLogManager.WriteEntry(msg, Log2Categories.Main);
    }

    /// <summary>
    /// Losing sync with the server drops the current scene and restarts from the preloader.
    /// </summary>
    private void OutOfSync()
    {
        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
    }

    /// <summary>
    /// The this/gameObject check uses Unity's destroyed-object equality, so a destroyed manager
    /// that is still subscribed ignores responses.
    /// </summary>
    private void OnServerResponse(BaseServerResponse baseServerResponse)
    {
        if (!this || !gameObject)
        {
            return;
        }
        if (baseServerResponse.PlayerState != null)
        {
            // The server's spin count overwrites the local one, including any spins credited
            // locally by the regeneration timer.
            Spins = baseServerResponse.PlayerState.Spins;
            GUIManager.Instance.UpdateSpins(Spins);
        }
        // Only a positive value restarts the spin timer and caches images. Zero or a negative
        // value leaves the current schedule running.
        bool updateNextSpinClaimTimeNeeded = baseServerResponse.NextSpinClaimSeconds > 0;
        if (updateNextSpinClaimTimeNeeded)
        {
            UpdateNextSpinClaimTime(baseServerResponse.NextSpinClaimSeconds);

            StorePlayerAndIslandImageToPlayerPrefs(baseServerResponse);
        }
    }

    /// <summary>
    /// The player image is stored on every call; the island image only when the response carries
    /// one.
    /// </summary>
    private void StorePlayerAndIslandImageToPlayerPrefs(BaseServerResponse baseServerResponse)
    {
        SaveManager.StorePlayerImage(baseServerResponse.PlayerState);

        if (baseServerResponse.Island != null)
        {
            SaveManager.StorePlayerIslandImage(baseServerResponse.Island);
        }
    }

    /// <summary>
    /// Reads the spin count from the client's latest player image rather than the Spins field here.
    /// </summary>
    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        if (CkmClient.LatestPlayerImage.Spins == 0)
        {
            AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Out_Of_Spins);
        }
    }

    /// <summary>
    /// Calls CancelInvoke with the method name, then schedules RefreshTalviVo through the
    /// delegate-taking Invoke, TalviVoRefreshTimeSeconds from now.
    /// </summary>
    private void RegisterCKRefresh()
    {
        CancelInvoke("RefreshTalviVo");
        this.Invoke(RefreshTalviVo, TalviVoRefreshTimeSeconds);
    }

    private void OnReceivedSpinResult(WheelSegmentEconomy resultEconomy)
    {
        if (resultEconomy.EconomyType == WheelEconomyType.Steal)
        {
            RegisterCKRefresh();
        }
    }

    /// <summary>
    /// Reschedules first, so the cycle continues whatever the transition state is.
    /// </summary>
    private void RefreshTalviVo()
    {
        RegisterCKRefresh();
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal)
        {
            return;
        }
    }

    /// <summary>
    /// Friend list items are cleared before the logout request. Everything else happens in
    /// OnFacebookLogout.
    /// </summary>
    public void LogOutFacebook()
    {
        InvitePopup.Instance.ClearFriendsListItems();
        JellyServiceLocator.PirateKingsFacebook.Logout(OnFacebookLogout);
    }

    /// <summary>
    /// On failure, only an error is logged and the session stays as it is. On success, the
    /// analytics session ends and the Facebook state is saved as disconnected. The preloader is
    /// reloaded only when the main scene is the one loaded.
    /// </summary>
    private void OnFacebookLogout(bool success)
    {
        if (!success)
        {
            Debugger.Log("Fail to logout from facebook", Debugger.LogLevelType.Error);
            return;
        }

        AnalyticsManager.LogEndSession();
        SaveManager.IsConnectedToFacebook = false;
        SaveManager.SaveFacebookLoginState();

        JellyServiceLocator.TraceLogManager.WriteEntry("Facebook logout success", Log2Categories.Main);

        if (Application.loadedLevel != PirateKingsSceneIndexes.MAIN_MOBILE_AND_WEB_SCENE_INDEX)
        {
            return;
        }

        LoadingIcon.Instance.Show();
        // Pending avatar downloads are cancelled before the scene is torn down.
        JellyServiceLocator.PirateAvatarsInventory.CancelUnfinishedAssetRequests();
        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
    }

    /// <summary>
    /// The same destroyed-object guard as OnServerResponse applies. The failure is traced, then a
    /// connection-failure popup coroutine is started.
    /// </summary>
    private void OnCompleteConnectionFailure()
    {
        if (!this || !gameObject)
        {
            return;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry("Complete connection failure to game server.", Log2Categories.Main);
        StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.ConnectionFailure, false, 4));
    }

    /// <summary>
    /// Records whether the steal follows a disconnection, traces it, and starts the transition to
    /// Steal. IslandManager.OnReachedSteal is passed as the transition callback.
    /// </summary>
    public void BeginStealSequence(bool forcedAfterDisconnection)
    {
        StealForcedAfterDisconnection = forcedAfterDisconnection;

        JellyServiceLocator.TraceLogManager.WriteEntry("Starting steal (after disconnect?    " + forcedAfterDisconnection + ")",Log2Categories.Main);
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Steal,
            TransitionManager.TransitionTrigger.None, IslandManager.Instance.OnReachedSteal));
    }

    /// <summary>
    /// Only logs the click, shows loading visuals, switches the saved mode from regular to Facebook
    /// and reloads the preloader. No Facebook connection is made in this method.
    /// </summary>
    public void ConnectToFacebook(AnalyticsManager.ExtraData buttonId)
    {
        AnalyticsManager.LogFbConnectEvent(AnalyticsManager.ComplexEventType.FB_Connect_Button_Clicked, buttonId);
        LoadingIcon.Instance.Show();
        JellyServiceLocator.PirateAvatarsInventory.CancelUnfinishedAssetRequests();
        DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);
        if (SaveManager.IsConnectedRegular)
        {
            SaveManager.IsConnectedRegular = false;
        }
        SaveManager.IsConnectedToFacebook = true;

        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
    }

    #endregion

    #region Server

    private void OnFacebookLogin()
    {
        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
    }

    public void Relogin()
    {
        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
    }

    /// <summary>
    /// An invalid response only logs an error and leaves the current session untouched. A valid one
    /// replaces the stored response and runs Initialize again.
    /// </summary>
    private void OnServerLoginComplete(LoginResponse loginResponse)
    {
        if (!loginResponse.IsValid)
        {
            Debug.LogError("Failed to connect to server.");
            return;
        }
        LoginResponseContainer.LoginResponse = loginResponse;
        StartCoroutine(Initialize(LoginResponseContainer.LoginResponse));
    }
    #endregion

    #region Unity Functions

    private void Update()
    {
    }

    /// <summary>
    /// Ignored until IsInit. On pause, the time is recorded and the analytics session ends unless
    /// an incentive video is playing, so videos don't split sessions. On resume, the GameCenter
    /// relogin check runs first. Then a pause of MinPauseMinutesReconnect minutes or more reloads
    /// through Relogin; a shorter one starts a new session unless a video is playing.
    /// </summary>
    private void OnApplicationPause(bool didPause)
    {
        if (!IsInit) return;

        GC.Collect(); // This line was added to try and keep pirate kings from being killed silently when it is overusing its memory allocation

        SupersonicJellyProxy.ReportAppPause(didPause);

        IIncentiveManager incentiveManager = JellyServiceLocator.IncentiveManager;

        if (didPause)
        {
            _pauseTime = DateTime.Now;
            
            if (!incentiveManager.IsPlayingVideo)
            {
                JellyLog.Log("Game Was paused, logging end session");
                AnalyticsManager.LogEndSession();
            }
        }
        else
        {
            TimeSpan timePassedSincePause = DateTime.Now - _pauseTime;
            GameCenterManager.CheckForRelogin();
            if (timePassedSincePause.TotalMinutes >= MinPauseMinutesReconnect)
            {
                Relogin();
            }
            else
            {
                if (!incentiveManager.IsPlayingVideo)
                {
                    JellyLog.Log("Game Was unpaused, logging start session");
                    AnalyticsManager.LogSession();
                }
            }
        }
    }

    void OnApplicationQuit()
    {
    }
	#endregion
	#region Utilities

	/// <summary>
	/// Both this target and the current time in UpdateTimeToSpinClaim drop their milliseconds, so
	/// the countdown moves in whole seconds. For example, now 12:00:00.750 plus 90 seconds is
	/// 12:01:30.750, stored as 12:01:30.000. The repeating update is cancelled and restarted,
	/// firing immediately and then every second.
	/// </summary>
	public void UpdateNextSpinClaimTime(int nextSpinClaimSeconds)
    {
        _nextSpinReceiveTime = DateTime.Now.AddSeconds(nextSpinClaimSeconds);
        _nextSpinReceiveTime = _nextSpinReceiveTime.AddMilliseconds(-_nextSpinReceiveTime.Millisecond);
        CancelInvoke("UpdateTimeToSpinClaim");
        InvokeRepeating("UpdateTimeToSpinClaim", 0f, 1f);
    }

    /// <summary>
    /// Works out the time left to the next spin and credits spins for any intervals that have
    /// already passed.
    /// </summary>
    private void UpdateTimeToSpinClaim()
    {
        DateTime currentTime = DateTime.Now;
        currentTime = currentTime.AddMilliseconds(-currentTime.Millisecond);
        TimeSpan timeToNextSpain = _nextSpinReceiveTime - currentTime;
        //well this is just a general form work around for some reason millisecond here in the GameManager is changing, I don't know why, but this seems to work :/
        if (timeToNextSpain.Milliseconds > 0)
        {
            // Rounds a leftover fraction up to the next whole second. For example, 5.3 seconds
            // becomes 5.3 + (1 s − 300 ms) = 6 seconds.
            timeToNextSpain = timeToNextSpain.Add(new TimeSpan(0, 0, 0, 1, -timeToNextSpain.Milliseconds));
        }
        // Catches up every missed interval in one tick. With the target 250 seconds past and
        // NextSpinSeconds 120, the loop runs three times: −250, −130, −10, then 110. A credit is
        // added only while Spins is below MaxSpins, so one ExtraSpinsAmount can pass the cap: 49 +
        // 5 = 54 with a cap of 50.
        while (timeToNextSpain.TotalSeconds < 0)
        {
            //just in case spin bar was not initialized yet...
            if (SpinBar.Instance != null)
            {
                if (Spins < SpinBar.Instance.MaxSpins)
                {
                    Spins = Spins + SpinBar.Instance.ExtraSpinsAmount;
                }
                CkmClient.LatestPlayerImage.Spins = Spins;
                SpinBar.Instance.UpdateSpinsBarVisual(Spins);
                if (SpinsChanged != null)
                    SpinsChanged.Invoke(Spins);

                _nextSpinReceiveTime = _nextSpinReceiveTime.AddSeconds(SpinBar.Instance.NextSpinSeconds);
                timeToNextSpain = _nextSpinReceiveTime - currentTime;
            }
            else
            {
                // Without SpinBar nothing is credited, and the negative span is kept until a later
                // tick finds it.
                break;
            }
        }
        NextSpinTime = timeToNextSpain;
    }

    /// <summary>
    /// Lets callers without their own MonoBehaviour run coroutines on this manager; those
    /// coroutines stop if it is destroyed.
    /// </summary>
    public Coroutine StartCoroutineHelper(IEnumerator coroutine)
    {
        return StartCoroutine(coroutine);
    }

    public void StopCoroutineHelper(Coroutine coroutine)
    {
        StopCoroutine(coroutine);
    }

    /// <summary>
    /// Handles items from the last index to the first, then writes the whole batch to the trace log
    /// in array order.
    /// </summary>
    private void OnProcessNewsCallback(INewsItem[] newsItems, int newNewsCount, bool receivedWhilePlaying, double secondsSinceLastReadNews)
    {
        int i = newsItems.Length;
        while (i-- > 0)
        {
            ProcessSingleNewsItem(newsItems[i], receivedWhilePlaying);
        }

        TraceLogProcessedNews(newsItems, receivedWhilePlaying, secondsSinceLastReadNews);
    }

    /// <summary>
    /// An item counts as Unread if it arrived while playing, or if the last read was longer ago
    /// than the item's age. With the last read 3600 seconds ago, an item 600 seconds old is Unread
    /// and one 7200 seconds old is Read. Null items are written as "&lt;null&gt;".
    /// </summary>
    private void TraceLogProcessedNews(INewsItem[] newsItems, bool receivedWhilePlaying, double secondsSinceLastReadNews)
    {
        string msg = "News:";
        foreach (INewsItem newItem in newsItems)
        {
            bool isUnread = receivedWhilePlaying ||
                            (newItem != null && secondsSinceLastReadNews > newItem.SecondsAgo); //if in admin replay news is activated

            string readStr = "\n\t[" +
                             (isUnread ? "Unread" : "Read") +
                             "] ";

            msg += readStr + (newItem == null ? "<null>" : newItem.ToString());
        }
        JellyServiceLocator.TraceLogManager.WriteEntry(msg, Log2Categories.Main);
    }

    /// <summary>
    /// A shield result lowers Shields and updates the GUI. A damaged or destroyed item is redrawn
    /// from the client's latest island image. Other results skip the switch. The popup, animation,
    /// shake and trace run in every case.
    /// </summary>
    private void ProcessLiveAttackNews(SimplePlayer attacker, AttackNewsData attackData)
    {
        switch (attackData.Result)
        {
            case AttackResult.Shield:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackShieldCrack);
                Instance.Shields -= 1;
                GUIManager.Instance.UpdateShields(Instance.Shields, false);
                break;
            case AttackResult.DamagedItem:
            case AttackResult.DestroyedItem:
                if (CkmClient.LatestPlayerIslandImage == null)
                {
                    JellyLog.Log("Received attack news with no island image!", LogLevelType.Error);
                    // Without an island image the item isn't redrawn, but the popup and animation
                    // below still run.
                    break;
                }
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackBoom);
                if (IslandShop.Instance.DraggbleUI.IsOpen)
                {
                    IslandShop.Instance.DraggbleUI.Slide(false);
                }

                // The attacked slot is replaced with the client's latest entry for it, placed at
                // the position for that entry's level.
                IslandItem damagedIsland = CkmClient.LatestPlayerIslandImage[attackData.AttackedItem];
                IslandManager.Instance.PlayerIsland[attackData.AttackedItem].SetItem(damagedIsland, Island.IslandType.MyIsland,
                        IslandManager.Instance.PlayerIsland.GetItemPosition(attackData.AttackedItem, damagedIsland.Level));
                break;
        }

        ActionPopupManager.Instance.ShowAttackedBy(attacker.Name, attackData, 3f, ActionPopupManager.ActionQueue.ActionQueueType.AttackedBy);
        IslandManager.Instance.PlayerIsland.PlayAttackAnimation(attackData.Result, Vector3.zero, attackData.AttackedItem);

        CameraShake.Instance.Shake();

        AttackedWhileOnlineTracelog(attacker, attackData);
    }
    
    private void AttackedWhileOnlineTracelog(SimplePlayer attacker, AttackNewsData attackData)
    {
        bool isFriend = JellyServiceLocator.PirateKingsFacebook.IsFriend(attacker.FBID.ToString());

        string msg = string.Format("Attacked While Online, By: {0}, is friend: {1} , Type: {2}, Item: {3}",
            attacker.Name,
            isFriend,
            attackData.Type,
            attackData.AttackedItem);

        JellyServiceLocator.TraceLogManager.WriteEntry(msg, Log2Categories.Main);
    }

    /// <summary>
    /// Plays the steal sound and the robbed-by popup. Shown cash comes from the client's latest
    /// player image, not from subtracting StolenAmount.
    /// </summary>
    private void ProcessLiveStealNews(SimplePlayer thief, StealNewsData stealData)
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSteal);
        ActionPopupManager.Instance.ShowRobbedBy(thief.Name, stealData.StolenAmount, 3f);

        // Stop updating cash if during an attack, we would be updating it when the attack ends
        bool isCurrentlyAttacking = (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Attack ||
                                        TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal);

        if (!isCurrentlyAttacking)
        {
            GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
        }
    }

    /// <summary>
    /// Only Attack and Steal news have live effects; other types do nothing here.
    /// </summary>
    private void ProcessSingleLiveNewsItem(INewsItem newsItem)
    {
        switch (newsItem.Type)
        {
            case NewsType.Attack:
                ProcessLiveAttackNews(newsItem.ByWhom, newsItem.AttackData);
                break;
            case NewsType.Steal:
                ProcessLiveStealNews(newsItem.ByWhom, newsItem.StealData);
                break;
        }
    }

    /// <summary>
    /// Live effects run first, and only for news received while playing. Every attack item then
    /// counts toward the defend achievement, live or not.
    /// </summary>
    private void ProcessSingleNewsItem(INewsItem newsItem, bool receivedWhilePlaying)
    {
        if (receivedWhilePlaying)
        {
            ProcessSingleLiveNewsItem(newsItem);
        }

        switch (newsItem.Type)
        {
            case NewsType.Attack:
                AchievementManager.OnDefend();
                break;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Resolved from the service locator on each access, not cached.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }

    #endregion
}

namespace PirateKings.Managers.Gifting
{
    /// <summary>
    /// The new-gifts flag follows every server response carrying player state. Gift data is fetched
    /// on request and kept until the next fetch.
    /// </summary>
    public class GiftDataManager
    {
        #region Event

        public event Action GiftDataReceived;

        #endregion

        #region Ctor

        public GiftDataManager()
        {
            // Starts false until a server response with player state sets it.
            HasNewGifts = new ReactiveProperty<bool>(false);
        }

        #endregion

        #region Properties

        [Inject]
        public CKMClient CkmClient { get; set; }

        public ReactiveProperty<bool> HasNewGifts { get; private set; }

        /// <summary>
        /// Last valid gift response, or null after an invalid one. It is left unchanged when
        /// gifting is disabled.
        /// </summary>
        public GetGiftDataResponse GetGiftDataResponse { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Subscribes here rather than in the constructor, because CkmClient is an injected
        /// property that is not yet set during construction.
        /// </summary>
        [PostConstruct]
        public void OnPostConstuct()
        {
            CkmClient.OnServerResponse += HandleGenericResponse;
        }

        private void HandleGenericResponse(BaseServerResponse response)
        {
            if (response.PlayerState != null)
            {
                HasNewGifts.Value = response.PlayerState.HasNewGifts;
            }
        }

        /// <summary>
        /// With gifting disabled, the callback gets a new response with ErrorCode OK at once;
        /// GiftDataReceived is not raised and the stored response is kept. With gifting enabled,
        /// the callback and then the event fire after the request, whether or not the response is
        /// valid.
        /// </summary>
        public void GetGiftData(Action<GetGiftDataResponse> callback = null)
        {
            if (LoginResponseContainer.LoginResponse.Variables.gifting_enabled)
            {
                CkmClient.GetGiftData(response =>
                {
                    if (response.IsValid)
                    {
                        GetGiftDataResponse = response;
                        AnalyticsManager.SetGiftsSendableIds(response.GiftBoxes);
                    }
                    else
                    {
                        GetGiftDataResponse = null;
                    }
                    callback.SafeInvoke(response);
                    GiftDataReceived.SafeInvoke();
                });
            }
            else
            {
                callback.SafeInvoke(new GetGiftDataResponse
                {
                    ErrorCode = ErrorCodeType.OK
                });
            }
        }

        #endregion
    }

    /// <summary>
    /// Wraps a player for gift sending, with a sort order, a selection flag and a name filter.
    /// </summary>
    public class GiftFriend : IFilterable
    {
        public class Comparer : IComparer<GiftFriend>
        {
            /// <summary>
            /// Friends not yet sent to come before those already sent to, and each group is ordered
            /// by name, case-insensitive under the invariant culture. For example, Bob (sent),
            /// alice and Carl sort as alice, Carl, Bob.
            /// </summary>
            public int Compare(GiftFriend left, GiftFriend right)
            {
                if (left.IsAlreadySentTo == right.IsAlreadySentTo)
                {
                    return string.Compare(left.Name, right.Name, StringComparison.InvariantCultureIgnoreCase);
                }

                // Shove the dupes to the end of the list
                if (left.IsAlreadySentTo && !right.IsAlreadySentTo)
                {
                    return 1;
                }

                return -1;
            }
        }

        #region Event

        public event Action<GiftFriend> SelectionChanged;

        #endregion

        #region Ctor

        public GiftFriend(SimplePlayer player, bool isAlreadySentTo)
        {
            PlayerData = player;
            IsAlreadySentTo = isAlreadySentTo;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Freely settable. It decides whether IsSelected can change and where the Comparer places
        /// this friend.
        /// </summary>
        public bool IsAlreadySentTo { get; set; }

        private bool _isSelected;

        public string SecretKey
        {
            get { return PlayerData.SecretKey; }
        }

        public string Name
        {
            get { return PlayerData.Name; }
        }

        public SimplePlayer PlayerData { get; private set; }

        /// <summary>
        /// Changes only when the friend has not been sent to and the value differs; each real
        /// change raises SelectionChanged. A friend selected before IsAlreadySentTo becomes true
        /// stays selected through this setter.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (!IsAlreadySentTo && _isSelected != value)
                {
                    _isSelected = value;
                    SelectionChanged.SafeInvoke(this);
                }
            }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            var toString =
                string.Format("\n[GiftFriend]" +
                              "\nFriendData = {0}" +
                              "\nIsAlreadySentTo = {1}",
                              PlayerData,
                              IsAlreadySentTo
                    );
            return toString;
        }

        /// <summary>
        /// Case-insensitive substring match on Name using invariant-culture comparison. For
        /// example, "ali" matches "Alice", giving index 0.
        /// </summary>
        public bool IncludedInFilter(string filter)
        {
            var cmp = CultureInfo.InvariantCulture.CompareInfo;
            int index = cmp.IndexOf(Name, filter, CompareOptions.IgnoreCase);
            return index >= 0;
        }
        
        #endregion
    }
}
