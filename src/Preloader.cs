/*
 * Runs the startup scene that carries the player from app launch to the main scene. Awake
 * registers the cloud analytics sender, and Start asks for prelogin data with BeginLoad as the
 * callback. BeginLoad sets up analytics, logging, Facebook, Game Center, tracking, trace logs and
 * language, then calls StartGame, which chooses a Facebook login or ContinueLoading from the saved
 * login state. ContinueLoading waits for Game Center and a push registration id, then sends the
 * server login. OnServerLoginComplete either shows an error, retry or update popup, or saves the
 * session and runs parallel loads whose completions advance the progress bar, loading the main
 * scene once all finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using UnityEngine;
using I2.Loc;
using MideRel.Logs;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Helpers;
using UnityEngine.SceneManagement;
using PirateKings.Game.MyPirateAvatar.Config;
using PirateKingsConfigurationEditor;
using UniRx;
using MideRel.Extensions;
using MideRel.Facebook;
using MideRel.Facebook.DataTypes.SdkCallResults;
using UnityEngine.Profiling;
using PirateKings.Game.Gameplay;

/// <summary>
/// Unity adds a WebReferralManager to this GameObject whenever this component is added.
/// </summary>
[RequireComponent(typeof(WebReferralManager))]
public class Preloader : MonoBehaviour
{
	private const string HYPHEN = "-";
	/// <summary>
	/// Handed to the retry connection popup preset as its button timeout, in seconds.
	/// </summary>
	private const int _retryButtonTimeOutSeconds = 5;
	/// <summary>
	/// Receives every caption and progress update; SetLoadingBarVisibility shows or hides its
	/// GameObject.
	/// </summary>
	[SerializeField] private UILoadingBar _loadingBar;
	/// <summary>
	/// Supplies the Facebook click handler and the login button display used as popup callbacks,
	/// and the login buttons shown when no saved login exists.
	/// </summary>
	[SerializeField] private GameMidLoad _gameMidLoad;

    /// <summary>
    /// Upper bound in seconds that LoadNeededLoginData waits for GameCenterManager.DidFinishInit
    /// before moving on without it.
    /// </summary>
    public float GameCenterTimeout = 5.0f;
    /// <summary>
    /// Used only outside production: ChooseLoggingLevel passes this and MinLogLevel to
    /// Debugger.InitLogger.
    /// </summary>
    public Debugger.LogType LogType = Debugger.LogType.Console;
	[SerializeField]
    private TemplatePopupManager _templatePopupManager;

	/// <summary>
	/// Both asset bundle configs go to PirateAvatarsInventory.InitializeInventory, only after a
	/// valid server login.
	/// </summary>
	[SerializeField]
	private PirateAvatarRemoteAssetBundleProviderConfig _remoteAssetBundleManagerConfig;
	[SerializeField]
	private PirateAvatarLocalAssetBundleProviderConfig _localAssetBundleManagerConfig;
	
    /// <summary>
    /// Static, so it is shared by every Preloader instance and survives scene reloads;
    /// LoadNeededLoginData resets it to null before asking for a push id.
    /// </summary>
    private static byte[] _rawDeviceToken;
    private static bool _didInitFB = false;
    private static int _FBTokenInvalidCount = 0;
    /// <summary>
    /// Static so it survives the preloader scene reload that ConnectToPirateKingsServer triggers;
    /// once true, the higher-login reload branch is skipped for the rest of the process.
    /// </summary>
    private static bool _shouldShowHigherLoginPopup = false;
	public Debugger.LogLevelType MinLogLevel = global::Debugger.LogLevelType.Log;
    /// <summary>
    /// Filled by the push registration callback in LoadNeededLoginData and sent with the server
    /// login; it stays null if no id is returned.
    /// </summary>
    string deviceToken = null;

    #region 
    /// <summary>
    /// Start value, end value and item count are set together by SetupLoadingProgress and read by
    /// OnObservableCompleted to size each progress step.
    /// </summary>
    private float _progressStartValue;
    private float _progressEndValue;
	private float _progressItemsCount;
    #endregion Loading Text

	private System.Action<Dictionary<string, string>> _getHttpRequestStringCallback;
	/// <summary>
	/// Starts as an empty observable, which completes as soon as it is subscribed, so the parallel
	/// load does not wait on friend icons unless LoadFBFriendsIcons replaces it.
	/// </summary>
	private IObservable<bool> _friendsIconsLoadingObservable = Observable.Empty<bool>();

    private static bool _isFirstOpen = true;
    /// <summary>
    /// Awake runs before Start, so the analytics sender is registered before the prelogin request
    /// begins.
    /// </summary>
    protected void Awake()
    {
        SendAppStartEventToCloudAnalytics();
    }
    // Use this for initialization
    protected void Start()
    {
        // BeginLoad runs as the callback once the prelogin coroutine finishes; the first caption
        // is shown while it loads.
        LoadPreloginData(BeginLoad);
        SetTextWithLocalizationKey(_loadingBarTextKeys[0]);
    }

	private void SendAppStartEventToCloudAnalytics()
	{
		// Uses the address from the client master configuration; SetupCloudAnalytics registers the
		// sender again after prelogin data arrives.
		var serverConfiguration = PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance;
		JellyServiceLocator.RegisterCloudAnalyticsSender(serverConfiguration.CloudAnalyticsAddress);
	}

	private void RetrieveWebParams()
    {
		
    }

	/// <summary>
	/// Builds conversion data from the web query parameters, forwards it only when it is non-empty,
	/// and then starts the game either way.
	/// </summary>
	private void OnHttpGetParametersReceived (Dictionary<string, string> httpGetParams)
	{
		//verify for conversion data
		string conversionData = JellyServiceLocator.AppsFlyerCallbacks.GenerateConversionDataForWebPlatform(httpGetParams);
		JellyServiceLocator.TraceLogManager.WriteEntry("[OnHttpGetParamsRetreived]>>> conversion data: " + conversionData, "Main");
		if(string.IsNullOrEmpty(conversionData) == false)
		{
			JellyServiceLocator.AppsFlyerCallbacks.didReceiveConversionData(conversionData);
		}

		StartGame();
	}

	/// <summary>
	/// Clears only when the cache manager allows local caching.
	/// </summary>
	private void ClearExpiredCachedFiles()
	{
		IFileCacheManager fireCacheManager = JellyServiceLocator.FileCacheManager;
		var preloginData = JellyServiceLocator.PreloginManager.Data;
		bool canClearCachedFiles = fireCacheManager.CanCacheLocaly == true;
		if(canClearCachedFiles == true)
		{
			//validate whether we have specific server config for caching time, or the default setup
			int cachingPeriodInDays = preloginData.LocalCacheTime <= 0 ? fireCacheManager.CachingPeriodInDays : preloginData.LocalCacheTime;
			fireCacheManager.ClearCachedFiles(cachingPeriodInDays, clearedFilesCount => 
			{
				Debugger.Log(string.Format("FileCacheManager {0} files were cleared from cache", clearedFilesCount));
			});
		}	
	}

	/// <summary>
	/// Deep link data is requested first, then the prelogin load runs as a coroutine on this
	/// MonoBehaviour, so it stops if this GameObject is destroyed or disabled.
	/// </summary>
	public void LoadPreloginData(System.Action<bool, Assets.Scripts.Web_Service.ServerObjects.PreloginData> callback)
    {
        JellyServiceLocator.PreloginManager.LoadDeepLinkData();
        StartCoroutine(JellyServiceLocator.PreloginManager.LoadPreloginData(callback));
    }

    #region Initialization Funcs
    public void InitializeQualitySettingsAndNotifications()
    {
        // Only Android keeps the screen awake and sets 2x anti-aliasing; local notifications are
        // cleared on every platform.
        if (Application.platform == RuntimePlatform.Android)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            QualitySettings.antiAliasing = 2;
        }

        JellyServiceLocator.ClientSideNotifications.ClearNotifications();
    }

    /// <summary>
    /// Production builds always log at Error level, whatever the inspector says; other builds use
    /// the inspector LogType and MinLogLevel, with JellyLog at Trace.
    /// </summary>
    private void ChooseLoggingLevel()
    {
        bool isProduction = PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.IsProduction;
        if (isProduction)
        {
			Debugger.InitLogger(Debugger.LogType.Console, Debugger.LogLevelType.Error);
			JellyLog.MinLogLevel = LogLevelType.Error;
        }
        else
        {
			Debugger.InitLogger(LogType, MinLogLevel);
			JellyLog.MinLogLevel = LogLevelType.Trace;
        }
    }

    private void ChooseIfAppRunsInBackground()
    {
    }

    /// <summary>
    /// The analytics event is sent on every platform, but GameCenterManager.Initialize runs only
    /// when the save manager reports Play Games Service use.
    /// </summary>
    private void InitializeGameCenter()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.InitializingGameCenterEvent());
        if (SaveManager.IsUsingPGS())
        {
            Debugger.Log("Initializing Play Games Service");
            GameCenterManager.Initialize();
        }
    }

    /// <summary>
    /// Both callbacks only log; ContinueConnectoToFacebook checks IsInitialized later and
    /// initializes again if this attempt has not finished.
    /// </summary>
    private void InitializeFacebookPlugin()
    {
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.StartFbInitEvent());
		JellyServiceLocator.PirateKingsFacebook.Initialize(Facebook.Unity.FacebookSettings.AppId, OnFacebookPluginInitializedSuccess, OnFacebookPluginInitializedFail);
    }
    #region Facebook SDK init callbacks
    private void OnFacebookPluginInitializedSuccess()
    {
        Debugger.Log("Facebook SDK plugin initialized");
    }

    private void OnFacebookPluginInitializedFail(FacebookSdkCallFailReason failReason)
    {
        Debugger.Log("Facebook SDK Plugin initialization dailed. Reason: " + failReason, Debugger.LogLevelType.Error);
    }
    #endregion Facebook SDK init callbacks

    private void AdjustTargetFramerate()
    {
        //cached: to save some battery.
        Application.targetFrameRate = 60;
    }

    private void InitializeTrackingManager()
	{
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.InitializeTrackingManagerEvent());
		JellyServiceLocator.UserTrackingManager.Initialize();
	}

	/// <summary>
	/// Derives process bitness from pointer size: 4 bytes gives "32bit", 8 gives "64bit", any other
	/// size "N/A".
	/// </summary>
	static string GetArchBits ()
	{
		switch (IntPtr.Size)
		{
			case 4:
				return "32bit";
			case 8:
				return "64bit";
			default:
				return "N/A";
		}
	}

	/// <summary>
	/// Keeps only the last four characters: "abcdefgh" becomes "****efgh", while null, empty or up
	/// to four characters becomes "****".
	/// </summary>
	private static string MaskSecret(string secret)
	{
		if (string.IsNullOrEmpty(secret) || secret.Length <= 4)
			return "****";
		return "****" + secret.Substring(secret.Length - 4);
	}

	private void TraceLogPreviousSession()
	{
		// Reads the player, island and last-session values saved by OnServerLoginComplete on a
		// previous run.
		var playerData = SaveManager.LoadPlayerImage();
		var islandData = SaveManager.LoadPlayerIslandImage();
		var slotCoinCount = SaveManager.LastSlotMachineTokenCount;
		var playerName = SaveManager.LastPlayerName;
		var cKID = SaveManager.LastPlayerCKID;

		// The summary needs both saved images; if either is null, only a short note is written.
		if(playerData == null || islandData == null)
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("No previous session data.", "Main");
			return;
		}

		// Exceptions thrown while building the summary are swallowed, so trace logging cannot stop
		// loading.
		try
		{
			string previousSessionFormat = "Name:{0}\nSecret Key: {1}\nCoins: {2}\nSpins: {3}\nCash: {4}\nShields: {5}\nIsland: {6}";

			string previousSessionString = string.Format(previousSessionFormat
				, playerName ?? ("Not specified yet!")
				, MaskSecret(cKID)
				, slotCoinCount
				, playerData.Spins
				, playerData.Cash
				, playerData.Shields
				, islandData
				);
			JellyServiceLocator.TraceLogManager.WriteEntry("Previous session summary:\n" + previousSessionString, "Main");
		}
		catch (Exception)
		{
		}

	}

    /// <summary>
    /// A TraceLogSize of zero or less leaves trace logging uninitialized; an exception during
    /// initialization is logged rather than thrown, so BeginLoad continues.
    /// </summary>
    void InitializeTraceLogging(Assets.Scripts.Web_Service.ServerObjects.PreloginData preloginData)
    {
        if(preloginData.TraceLogSize > 0)
        {
			Debugger.Log("Initializing trace log with size: " 
								+ preloginData.TraceLogSize
								+ ", Lvl: " + preloginData.TraceLogUnityLogLevel);
			try
			{
				bool isProduction = PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.IsProduction;
				// The second argument is true only outside production builds.
				JellyServiceLocator.TraceLogManager.Initialize(preloginData.TraceLogSize, !isProduction);
			}
			catch (System.Exception e)
			{
				Debugger.Log("Failed initializing TraceLogManager: " + e.Message);
			}
        }
        else
        {
			Debugger.Log("Trace logging is disabled (0 log size)");
        }
    }

	void TraceLogClientArchAndVersion()
	{
		var clientConfig = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration;
		string SystemInfoString = GetArchBits();
		// Doubled braces in the format string produce literal braces in the output.
		var traceLogString = string.Format("-================={{ Game is loading, arch: {0}({1}){2}-{3} Device Time: {4} }}================-"
			, clientConfig.BuildGameVersion
			, clientConfig.BuildBundleVersionCode
            , Application.platform
            , SystemInfoString
			, System.DateTime.Now);
		JellyServiceLocator.TraceLogManager.WriteEntry(traceLogString, "Main");
	}

    /// <summary>
    /// Order matters: analytics super properties and the feature flag are set before the other
    /// steps send events, and the trace log is initialized before TraceLogPreviousSession and
    /// TraceLogClientArchAndVersion write to it.
    /// </summary>
    void BeginLoad(bool dataLoadedSuccessfully, Assets.Scripts.Web_Service.ServerObjects.PreloginData preloginData)
    {
		SetupCloudAnalytics(preloginData);
        ChooseLoggingLevel();
        InitializeQualitySettingsAndNotifications();
        ChooseIfAppRunsInBackground();
		InitializeFacebookPlugin();

		InitializeGameCenter();
        AdjustTargetFramerate();
		InitializeTrackingManager();

        string SystemInfoString = GetArchBits();

		Debugger.Log("Begin load (arch=" + SystemInfoString + ")");

		InitializeTraceLogging(preloginData);
		TraceLogPreviousSession();
		TraceLogClientArchAndVersion();
		InitializeLanguage(preloginData);

		JellyServiceLocator.ErrorReportingManager.InitLogger(preloginData);
		// Any TutorialManager singleton left from an earlier scene is destroyed before loading
		// starts again.
		if (TutorialManager.Instance != null)
			TutorialManager.Instance.DestroySingletone(true);
        ClearExpiredCachedFiles();

		// Advances to the next caption in the rotation now that setup is done.
		AdvanceLoadingText();

		// On web, StartGame is not called here; OnHttpGetParametersReceived calls it after it
		// handles the query parameters.
		if (RuntimePlatformHelper.IsWeb)
		{
			RetrieveWebParams();
		}
		else
		{
			StartGame();
		}
    }

	/// <summary>
	/// Sets the analytics feature flag from prelogin data and attaches super properties to later
	/// events; a new SessionID GUID is made on each call, including after a preloader reload.
	/// </summary>
	private static void SetupCloudAnalytics(Assets.Scripts.Web_Service.ServerObjects.PreloginData preloginData)
	{
		JellyServiceLocator.RegisterCloudAnalyticsSender(string.Empty);

		var clientConfig = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration;

		var cloudAnalytics = JellyServiceLocator.CloudAnalytics;
		cloudAnalytics.IsFeatureOn = preloginData.CloudAnalyticsOn;
		cloudAnalytics.AddUpdateSuperProperty("DeviceID", JellyUniqueIdentifierUtil.GetUniqueIdentifier());
		cloudAnalytics.AddUpdateSuperProperty("SessionID", Guid.NewGuid().ToString());
		// Version is the formatted game version plus the bundle code joined by a dot.
		cloudAnalytics.AddUpdateSuperProperty("Version", clientConfig.BuildGameVersionFormatted + "." + clientConfig.BuildBundleVersionCode);
		cloudAnalytics.AddUpdateSuperProperty("Platform", Application.platform.ToString());
		// The event reports true when the prelogin data came from the server rather than defaults.
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.PreloginDataReceivedEvent(preloginData.IsDefaultValues == false));
	}

    void ChangeLoginButtons()
    {
        if (SaveManager.IsConnectedRegular == false && SaveManager.IsConnectedToFacebook == false)
        {
			_gameMidLoad.ShowLoginControlButtons();
        }
    }
	
	/// <summary>
	/// Device-language matching is allowed only when the global flag and the flag for the current
	/// platform are both on.
	/// </summary>
	private static void InitializeLanguage(Assets.Scripts.Web_Service.ServerObjects.PreloginData preloginData)
	{
		bool globalFeatureOn = preloginData.LangGlobalFeatureOn;
		bool perPlatformFeatureOn = OsDetector.OsDetector.IsFeatureEnabledForCurrentPlatform(preloginData.LangAndroidFeatureOn, preloginData.LangIOSFeatureOn, preloginData.LangWebFeatureOn);
		bool allowMatchingDeviceLanguage = globalFeatureOn && perPlatformFeatureOn;
		bool inFirstTimePreloginLanguage = SaveManager.FirstTimePreloginLanguage;
		JellyServiceLocator.LanguageManager.SetDeviceLanguageByFeatureFlag(allowMatchingDeviceLanguage, inFirstTimePreloginLanguage);
		// Cleared after use, so only the first prelogin handled on this device passes true as the
		// first-time flag.
		SaveManager.FirstTimePreloginLanguage = false;
	}

    // Called by GameMidLoad when button pressed
    public void StartGame()
    {
        // Facebook has priority over regular and Game Center logins; when no saved login type is
        // set, nothing happens here and the player stays on the preloader.
        if (SaveManager.IsConnectedToFacebook)
        {
            ConnectToFacebook();
        }
        else if (SaveManager.IsConnectedRegular || SaveManager.IsConnectedToGameCenter)
        {
            ContinueLoading();
        }
    }

    #endregion Initialization Funcs

    #region FaceBook Functions
    public void ConnectToFacebook()
    {
        // Waits for prelogin data because ContinueConnectoToFacebook reads
        // IsFriendsPermissionMandatory from it.
        StartCoroutine(WaitForPreloginData(ContinueConnectoToFacebook));
    }

    void ContinueConnectoToFacebook()
    {
        bool isFriendsPermissionRequired = JellyServiceLocator.PreloginManager.Data.IsFriendsPermissionMandatory;
        // If the SDK is not ready yet, it is initialized first and login follows on success; an
        // initialization failure is reported as an SdkIsNotInitialized login failure, so it ends
        // in the same error popup path.
        if (JellyServiceLocator.PirateKingsFacebook.IsInitialized)
        {
            Debugger.Log("Preloader :: ConnectToFacebook() sdk initialized");
            JellyServiceLocator.PirateKingsFacebook.Login((didSuccess, reason, failReason) => { OnFbLoginComplete(didSuccess, reason, failReason); }, isFriendsPermissionRequired);
        }
        else
        {
            //sdk wasn't initialized when we clicked the facebook button
            JellyServiceLocator.PirateKingsFacebook.Initialize(Facebook.Unity.FacebookSettings.AppId,
                () =>
                {
                    JellyServiceLocator.PirateKingsFacebook.Login((didSuccess, reason, failReason) => { OnFbLoginComplete(didSuccess, reason, failReason); }, isFriendsPermissionRequired);
                },
                failResult =>
                {
                    OnFbLoginComplete(false, "Can't initialize facebook plugin", FacebookSdkCallFailReason.SdkIsNotInitialized);
                });
        }
    }

    /// <summary>
    /// Polls once per frame with no timeout until the prelogin manager has data, then invokes the
    /// callback.
    /// </summary>
    private IEnumerator WaitForPreloginData(System.Action callback)
    {
        while(JellyServiceLocator.PreloginManager.Data == null)
        {
            yield return null;
        }
        callback.SafeInvoke();
    }

    /// <summary>
    /// Called when Facebook authentication is done.
    /// </summary>
    /// <param name="didSucceed"></param>
    void OnFbLoginComplete(bool didSucceed, string reason, FacebookSdkCallFailReason failReason)
    {
        // The error flag and login state are saved before the relevance check, so they persist
        // even if the preloader is already gone.
        SaveManager.HasFBError = !didSucceed;
        SaveManager.SaveFacebookLoginState();

        if (didSucceed == false)
        {
            JellyLog.Log("Error response during login to facebook: " + reason, LogLevelType.Error);
        }

        //make sure this is still relevant
        if (this == false || gameObject == false || gameObject.activeSelf == false)
            return;

        JellyLog.Log("Preloader: Got Facebook Callback didSucceed=" + didSucceed);

        if (didSucceed)
        {
            // Friend icon loading must start before ContinueLoading so its observable is in place
            // when OnServerLoginComplete builds the parallel load list.
            LoadFBFriendsIcons();
            ContinueLoading();
        }
        else
        {
            //error stuff
            if (failReason == FacebookSdkCallFailReason.CriticalPermissionNotGranted)
            {
                JellyLog.Log("Got permission error on facebook");
                DisplayFBPermissionErrorPopup();
            }	
            else
            {
                JellyLog.Log("Got Connection error on facebook");
                DisplayFBConnectErrorPopup();
            }
        }
    }

	/// <summary>
	/// Replaces the empty observable with a Subject that only completes once the avatars atlas is
	/// built, so the parallel load waits for the icons.
	/// </summary>
	void LoadFBFriendsIcons()
	{
		Subject<bool> friendsIconsLoadingObservable = new Subject<bool>();
		_friendsIconsLoadingObservable = friendsIconsLoadingObservable;
		JellyServiceLocator.PirateKingsFacebook.BuildUserAndFriendsAvatarsAtlas(() => {
			friendsIconsLoadingObservable.OnCompleted();
		});
	}
    // Displayed when permission was denied by user
    void DisplayFBPermissionErrorPopup()
    {
        const TemplatePopupManager.PopupTemplateType popupType = TemplatePopupManager.PopupTemplateType.FbPermissionFailMobile;
        var template = _templatePopupManager.LoadPopupTemplate(popupType, null);

        bool hasCancelButton = template.TryGetElement("CancelButton") != (null);

			var popupConfig = TemplateConfigPresets.FBConnectError(_gameMidLoad.ClickedFB, _gameMidLoad.ShowLoginControlButtons, hasCancelButton);

		popupConfig.ApplyToPopup(template);
		JellyServiceLocator.TraceLogManager.WriteEntry("Displaying Facebook permission error popup", "Main");
	}

	// Displayed when login to facebook failed
	void DisplayFBConnectErrorPopup()
    {
		const TemplatePopupManager.PopupTemplateType popupType = TemplatePopupManager.PopupTemplateType.FbConnectFailMobile;
        var template = _templatePopupManager.LoadPopupTemplate(popupType, null);

		bool hasCancelButton = template.TryGetElement("CancelButton") != (null);

		var popupConfig = TemplateConfigPresets.FBConnectError(_gameMidLoad.ClickedFB, _gameMidLoad.ShowLoginControlButtons, hasCancelButton);

		popupConfig.ApplyToPopup(template);
		JellyServiceLocator.TraceLogManager.WriteEntry("Displaying Facebook connection error popup", "Main");
    }	
    #endregion FaceBook

    void InitializeNotificationServices()
    {
        GCMManager.Initialize();
    }

    /// <summary>
    /// Shows the bar and starts notification services; a saved Facebook login whose SDK is not
    /// logged in stops here with the connect error popup.
    /// </summary>
    public void ContinueLoading()
    {
        SetLoadingBarVisibility(true);
		AdvanceLoadingText();
        InitializeNotificationServices();

		if(SaveManager.IsConnectedToFacebook)
		{
			if(JellyServiceLocator.PirateKingsFacebook.IsLoggedIn == false)
			{
				JellyLog.Log("Requested to connect to facebook, but facebook reports we're not logged in");
				DisplayFBConnectErrorPopup();
				return;
			}
		}

        // The progress value is applied at end of frame, and login data loading then runs as a
        // coroutine.
        SetProgressBarProgressOnNextFrame(0.25f);
        StartCoroutine(LoadNeededLoginData());
    }

	private void SetProgressBarProgressOnNextFrame(float p)
	{
		StartCoroutine(SetProgressBarProgressOnNextFrameCoro(p));
	}

	/// <summary>
	/// Waits until the end of the current frame before setting the progress.
	/// </summary>
	private IEnumerator SetProgressBarProgressOnNextFrameCoro(float p)
	{
		yield return new WaitForEndOfFrame();
		SetProgressBarProgress(p);
	}

	/// <summary>
	/// Returns false when no higher login is saved or the rank is negative, and also when the
	/// highest saved login is Game Center and Game Center is already signed in; every other case
	/// returns true, for example a saved Facebook login while playing regular.
	/// </summary>
	public static bool CheckForHigherLogin()
    {
        SaveManager.SavedLoginType highestSavedLogin = SaveManager.HighestLoginSaved;

        if (highestSavedLogin == SaveManager.SavedLoginType.None || SaveManager.HighestLoginRank < 0)
        {
            return false;
        }
        else if (GameCenterManager.IsUserAuthenticated && highestSavedLogin == SaveManager.SavedLoginType.GameCenter)
        {
            return false;
        }

        return true;
    }

	#region Loading Bar

	#region Progress bar
	private float _currentLoadingProgress;

	private void OnProgressValueChange(float currentValue)
    {
        SetProgressBarProgress(currentValue);
    }

    #region Loading bar text
	/// <summary>
	/// Localization keys for the rotating loading captions; GetNextTextKey cycles through all five.
	/// </summary>
	private readonly string[] _loadingBarTextKeys = {
		"LandAhoy", 
		"DiscoveringIslands",
		"RecruitingPirates", 
		"BuryingTreasures", 
		"DroppingAnchor"
	};

	void AdvanceLoadingText()
	{
		string nextTextKey = GetNextTextKey();
		SetTextWithLocalizationKey(nextTextKey);
	}

	void SetTextWithLocalizationKey(string textKey)
	{
		string localizedText = ScriptLocalization.Get(textKey);
		ChangeLoadingText(localizedText);
	}

	int _nextLoadingBarTextIndex = 0;
	/// <summary>
	/// Wraps with modulo: the sixth call uses index 5, and 5 % 5 gives 0, so the captions repeat
	/// from "LandAhoy".
	/// </summary>
	string GetNextTextKey()
	{
		string nextKey = _loadingBarTextKeys[_nextLoadingBarTextIndex % _loadingBarTextKeys.Length];
		_nextLoadingBarTextIndex++;
		return nextKey;
	}

	void ChangeLoadingText(string newText)
	{
		JellyLog.Log("Changing loading bar text: " + newText);
		// Callbacks can arrive after the preloader is destroyed or hidden, so the text update is
		// skipped then.
		if (this == null || gameObject == null || gameObject.activeSelf == false)
		{
			JellyLog.Log("Failed Changing loading bar text - null or inactive gameobject", LogLevelType.Warn);
			return;
		}
		_loadingBar.UpdateText(newText);
	}
    #endregion Loading bar text

    void Update()
    {
        // On Android the back key arrives as KeyCode.Escape; pressing it while the preloader scene
        // is loaded quits the app.
        if(Application.loadedLevel == PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX && Input.GetKeyUp(KeyCode.Escape))
        {
			Debugger.Log("Closing application because back was pressed during preloader");
            Application.Quit();
        }
    }
    #endregion Progress bar
    
    /// <summary>
    /// Stores the value so OnObservableCompleted adds each step on top of the progress last shown.
    /// </summary>
    public void SetProgressBarProgress(float progress)
    {
        _currentLoadingProgress = progress;
        _loadingBar.UpdateProgress(progress, false);
    }
    #endregion Loading Bar

	/// <summary>
	/// Wait until GameCenterManager declares either success or failure.</summary>
	/// <returns>The needed login data.</returns>
	private IEnumerator LoadNeededLoginData()
	{
		// Waits one frame, then waits for Game Center init up to GameCenterTimeout seconds and
		// proceeds whether or not it finished.
		yield return null;
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.StartWaitingForGameCenterInitializationEvent());
		float gcTimeLimit = Time.time + GameCenterTimeout;
		while (GameCenterManager.DidFinishInit == false && Time.time < gcTimeLimit)
		{
			yield return null;
		}

		AdvanceLoadingText();

		SetProgressBarProgress(0.2f);

		_rawDeviceToken = null;

		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.StartWaitingForPushNotificationRegistrationEvent());
		// Yielding the nested coroutine suspends this one until push registration finishes and the
		// token callback has run.
		yield return StartCoroutine(GCMManager.GetRegistrationId(id => 
		{
			deviceToken = id;
		}));

		SetProgressBarProgress(0.25f);
		AdvanceLoadingText();
		ConnectToPirateKingsServer();
	}

    /// <summary>
    /// Checks the saved login state before sending the login: a broken Facebook session shows the
    /// connect error popup, and an existing higher login restarts the preloader.
    /// </summary>
    void ConnectToPirateKingsServer()
	{
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.FurtherChecksBeforeServerConnectionEvent());

        if (SaveManager.IsConnectedToFacebook)
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Saved game was connected to facebook", "Main");
			if(JellyServiceLocator.PirateKingsFacebook.IsLoggedIn == false || string.IsNullOrEmpty(JellyServiceLocator.PirateKingsFacebook.UserId))
			{
				//facebook state was corrupt
				JellyServiceLocator.TraceLogManager.WriteEntry("Error: No facebook data loaded", "Main");

				DisplayFBConnectErrorPopup();
				return;
			}
		}
		else
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Saved game was NOT connected to facebook", "Main");
			if (CheckForHigherLogin() && !_shouldShowHigherLoginPopup)
			{
				JellyServiceLocator.TraceLogManager.WriteEntry("Higher login exists - restarting game to show the higher login popup", "Main");
				// Pending coroutines are stopped before the reload so none of them run against
				// this instance.
				StopAllCoroutines();
				_shouldShowHigherLoginPopup = true;
				SaveManager.IsConnectedToGameCenter = false;
				// Reloads the preloader scene; because the static flag is already true, the
				// reloaded run skips this branch and continues to the server login.
				Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
				return;
			}
        }

        SetProgressBarProgress(0.3f);

		// got here: either facebook was confirmed, or GC was confirmed, or we're testing.

        //Get GC ID
        string gcID = GameCenterManager.GetUserID();
		JellyServiceLocator.TraceLogManager.WriteEntry("Game center Id = " + (gcID ?? "*NONE*"), "Main");

        //Get Languageid
		string langID = JellyServiceLocator.LanguageManager.CurrentLanguageCode;

		var preloginData = JellyServiceLocator.PreloginManager.Data;

		string[] playingFriendIds = null;
		// Friend ids are sent when prelogin data is absent or does not forbid it; otherwise null
		// is passed.
		if(preloginData == null || preloginData.DontSendFacebookIdsToServer == false)
		{
			playingFriendIds = JellyServiceLocator.PirateKingsFacebook.PlayingFriendsIds;
		}

		//Get udid ID
		string uqID = JellyUniqueIdentifierUtil.GetUniqueIdentifier();

		string scopedUserId = JellyServiceLocator.PirateKingsFacebook.ScopedUserId;

		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.SendingLoginRequestEvent());
        
		TraceLogLoginType(gcID, scopedUserId);

		var clientConfig = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration;
		// The response comes back through OnServerLoginComplete.
		JellyServiceLocator.CkmClient.Login(
			uqID, 
			gcID, 
			deviceToken,
			scopedUserId,
			JellyServiceLocator.PirateKingsFacebook.UserFullName,
			JellyServiceLocator.PirateKingsFacebook.Email,
			langID,
			playingFriendIds,
			clientConfig.BuildGameVersionFormatted,
			JellyServiceLocator.PirateKingsFacebook.BusinesToken,
			OnServerLoginComplete
		);
	}

	/// <summary>
	/// Facebook beats Game Center beats device id: a non-empty Facebook id logs "FBID" even when a
	/// Game Center id also exists.
	/// </summary>
	private void TraceLogLoginType(string gcid, string facebookId)
	{
		string loginType = "UDID";
		if (string.IsNullOrEmpty(facebookId) == false)
			loginType = "FBID";
		else if (string.IsNullOrEmpty(gcid) == false)
			loginType = "GCID";

		JellyServiceLocator.TraceLogManager.WriteEntry("Logged in with " + loginType, "Main");
	}

	private void InitializePirateAvatars()
	{
		JellyServiceLocator.PirateAvatarsInventory.InitializeInventory(_remoteAssetBundleManagerConfig, _localAssetBundleManagerConfig);
	}

	/// <summary>
	/// Runs only the server login step again, skipping the Game Center and push waits; deviceToken
	/// from the first run is reused.
	/// </summary>
	public void TryReconnectingToServer()
	{
		SetLoadingBarVisibility(true);
		ConnectToPirateKingsServer();
	}

	void OnServerLoginComplete(LoginResponse loginResponse)
	{
		// Success needs both a working connection and a valid response; the analytics event
		// receives this flag with the response key.
		bool loginSucceeded = loginResponse.IsConnectionFailure == false && loginResponse.IsValid == true;
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.LoginCompleteEvent(loginSucceeded, loginResponse.Key));

		// Stops if the preloader was destroyed or another scene is loaded, so nothing below
		// touches a stale scene.
		if (this == false || gameObject == false || Application.loadedLevel != PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX)
		{
			Debug.LogError("Server login complete, but something is wrong! Please verify that the scenes are in the correct order in the build-settings!");
			return;
		}
		
		// A connection failure returns before coroutines are stopped or the response is stored,
		// leaving a retry possible through the popup.
		if(loginResponse.IsConnectionFailure == true)
		{
			ShowRetryConnectionPopup();
			SetLoadingBarVisibility(false);
			return;
		}

		StopAllCoroutines();
		
		// Stored before anything else, because InitializeSpecialOfferBundle and
		// InitializePirateAvatarsDatabase read the response from this container.
		LoginResponseContainer.LoginResponse = loginResponse;
		SetupTheExpirationTime(loginResponse);
		
		if (loginResponse.IsValid == false)
		{
			// This error logs out of Facebook and saves the login state but shows no popup here.
			if (loginResponse.ErrorCode == ErrorCodeType.AttemptToFBConnectOnNewUser) //facebook info is corrupt (re-login)
			{
				JellyServiceLocator.PirateKingsFacebook.Logout(result => {
					SaveManager.SaveFacebookLoginState();
				});
			}
			else if (loginResponse.ErrorCode == ErrorCodeType.OldGameClient) //old client version
			{
				SetLoadingBarVisibility(false);

				var t = _templatePopupManager.LoadPopupTemplate(TemplatePopupManager.PopupTemplateType.UpdateClient, null);
				var popupConfig = TemplateConfigPresets.GetUpdateClient();
				popupConfig.ApplyToPopup(t);
			}
			else if (loginResponse.ErrorCode == ErrorCodeType.FBTokenInvalid) //facebook info is corrupt (re-login)
			{
				DisplayFBConnectErrorPopup();
			}
			else //no connection imply no connection -> connection failure popup
			{
				Debugger.Log("Failed to connect to server.", Debugger.LogLevelType.Error);
				ShowRetryConnectionPopup();
			}
		}
		else
		{
			TraceLogInviteableFriends();

			InitializePirateAvatars();

			// ok, connected!
			if (loginResponse.IsConnectedToFacebook)
			{
				//force-save that FB HAS DONE ITS JOB.
				SaveManager.IsConnectedRegular = false;
				// The regular key is cleared only when it equals the key this Facebook login
				// returned, so a different regular account's key is kept.
				if (loginResponse.Key == SaveManager.RegularSecretKey)
				{
					SaveManager.RegularSecretKey = string.Empty;
					SaveManager.RegularUserName = string.Empty;
				}
			}
			else
			{
				// Regular logins store the returned name and key for the next launch.
				SaveManager.IsConnectedRegular = true;
				SaveManager.RegularUserName = loginResponse.PlayerMetaData.Name;
				SaveManager.RegularSecretKey = loginResponse.Key;
			}

            JellyServiceLocator.IncentiveManager.Initialize();
			
			ReportAnalytics(loginResponse);

			AdvanceLoadingText();

			SetProgressBarProgress(0.4f);
			
			// Saving the key, name and player and island images here is what
			// TraceLogPreviousSession reads on the next launch.
			SaveManager.AddSecretKeyToLog(loginResponse.Key);

			SaveManager.LastPlayerCKID = loginResponse.Key;
			SaveManager.LastPlayerName = loginResponse.PlayerMetaData.Name;
			SaveManager.StorePlayerImage(loginResponse.PlayerState);
			SaveManager.StorePlayerIslandImage(loginResponse.Island);

			// Language data is requested but is not part of the gated list, so scene loading does
			// not wait for it.
			LoadData<Assets.Scripts.Web_Service.ServerObjects.Responses.GetLanguageResponse>(JellyServiceLocator.LanguageManager.GetLanguage);
			InitializeSpecialOfferBundle();
			// Each of the four loads advances the bar when it completes; the empty friend icons
			// observable completes as soon as it is subscribed.
			List<IObservable<bool>> observablesList = new List<IObservable<bool>>
			{
				_friendsIconsLoadingObservable.DoOnCompleted(OnObservableCompleted),
				LoadPlayerIslandAndAllIslands(loginResponse).DoOnCompleted(OnObservableCompleted),
				InitializePirateAvatarsDatabase().DoOnCompleted(OnObservableCompleted),
				LoadData<Assets.Scripts.Web_Service.ServerObjects.Responses.PowerupsDataResponse>(JellyServiceLocator.PowerupDataManager.GetPowerupData).DoOnCompleted(OnObservableCompleted)	
			};

			// Friends, leaderboard and gift loads run alongside but do not gate scene loading.
			JellyServiceLocator.FriendsManager.LoadFriends();
			LoadData<Assets.Scripts.Web_Service.ServerObjects.Responses.LeaderboardData>(JellyServiceLocator.LeaderboardDataManager.GetLeaderboardData);
            LoadData<GetGiftDataResponse>(JellyServiceLocator.GiftDataManager.GetGiftData);
			
			// With four items the step is (0.95 - 0.4) / 4 = 0.1375, so the bar goes 0.5375,
			// 0.675, 0.8125, 0.95 as the loads finish.
			const float startProgressValue = 0.4f;
			const float endProgressValue = 0.95f;
			int numberOfObservables = observablesList.Count;
			SetupLoadingProgress(startValue: startProgressValue, endValue: endProgressValue, itemsCount: numberOfObservables);

			// An error from any gated load logs and shows the retry popup; completion of all of
			// them loads the main scene.
			Observable.WhenAll(observablesList).Subscribe<bool[]>(
			bools =>
			{

			}, exception =>
			{
				Debugger.Log(exception.ToString(), Debugger.LogLevelType.Error);
				ShowRetryConnectionPopup();
			}, () =>
			{
				observablesList = null;
				LoadGameLevel();
			});
		}
	}

	/// <summary>
	/// A non-null, valid special offer is installed; otherwise no offer is set up, with a log only
	/// when the offer is null rather than invalid.
	/// </summary>
	private void InitializeSpecialOfferBundle()
	{
		var bundleManager = JellyServiceLocator.SpecialOfferBundleBundleDataManager;
		var specialOffer = LoginResponseContainer.LoginResponse.SpecialOfferPremiumPackage;
		bool specialOfferIsValid = specialOffer != null && specialOffer.IsValid;
		if (specialOfferIsValid)
		{
			bundleManager.SetupSpecialOffer(specialOffer);
		}
		else
		{
			if(specialOffer == null)
			{
				Debugger.Log("No Special Offer for this player");
			}
			bundleManager.SetupNoSpecialOffer();
		}
	}

	/// <summary>
	/// Must run before any gated observable completes, since OnObservableCompleted divides by the
	/// item count.
	/// </summary>
	void SetupLoadingProgress(float startValue, float endValue, int itemsCount)
	{
		_progressStartValue = startValue;
		_progressEndValue = endValue;
		_progressItemsCount = itemsCount;
	}

	/// <summary>
	/// Adds one equal slice of the start-to-end span to the current progress for each completed
	/// load.
	/// </summary>
	void OnObservableCompleted()
	{
		float newCurrentProgress = _currentLoadingProgress + (_progressEndValue - _progressStartValue)/_progressItemsCount;
		SetProgressBarProgress(newCurrentProgress);
	}

	IObservable<bool> LoadPlayerIslandAndAllIslands(LoginResponse loginResponse)
	{
		// The key is the sum of the world versions, so versions 3, 5 and 2 give 10.
		int hashKey = 0;
		foreach(int version in loginResponse.WorldVersions)
		{
			hashKey += version;
		}
		var islandLoadingSubject = new  Subject<bool>();
		// The Subject completes when the resource manager reports that all islands are loaded.
		JellyServiceLocator.ResourceManager.LoadAllIslands(loginResponse.WorldVersions, loginResponse.Island.Level, hashKey, () =>
		{
			islandLoadingSubject.OnCompleted();
		});

		return islandLoadingSubject;
	}

	/// <summary>
	/// Completes after the avatar feature is bootstrapped with the player's active avatar; an
	/// invalid list response errors, which the parallel load turns into the retry popup.
	/// </summary>
	IObservable<bool> InitializePirateAvatarsDatabase()
	{
		var loadingSubject = new Subject<bool>();
		JellyServiceLocator.CkmClient.GetAvailablePirateAvatarsList(response =>
		{
			if (response.IsValid)
			{
				var activeAvatarId = LoginResponseContainer.LoginResponse.PlayerMetaData.PirateAvatar;
				JellyServiceLocator.PirateAvatarController.LoadMyPirateSettingsPromoAssets(response);
				JellyServiceLocator.PirateAvatarController.BootstrapFeature(activeAvatarId, response.Avatars, () =>
				{
					loadingSubject.OnCompleted();
				});
			}
			else
			{
				loadingSubject.OnError(new Exception("invalid response GetAvailablePirateAvatarsListResponse"));
			}
		});
		return loadingSubject;
	}

	void TraceLogInviteableFriends()
	{
		if(JellyServiceLocator.PirateKingsFacebook.IsLoggedIn == true)
		{
			int inviteableFriendsCount = JellyServiceLocator.PirateKingsFacebook.InvitableFriendsCount;
			JellyServiceLocator.TraceLogManager.WriteEntry("Number of inviteable friends = " + inviteableFriendsCount, "Main");
		}
	}

	private void ReportAnalytics(LoginResponse loginResponse)
	{
		RegisterReferralAnalytics(loginResponse);
		if (loginResponse.DidReceiveFBBonus)
		{
			JellyServiceLocator.UserTrackingManager.ReportFBConnect();
		}
		JellyServiceLocator.UserTrackingManager.ReportSessionStart(loginResponse.Key);

		//Update Cloud analytics
		UpdateIdsToCloudAnalytics();

		//apps flyer begin login
		JellyServiceLocator.AppsFlyerCallbacks.ProcessLoginResponse(loginResponse);
	}

	/// <summary>
	/// Turns a callback-style network call into an observable that only completes on a valid
	/// response, or errors with the response type name; it never emits values.
	/// </summary>
	IObservable<bool> LoadData<T>(System.Action<System.Action<T>> networkCallMethod) where T : BaseServerResponse
	{
		Subject<bool> loadingSubject = new Subject<bool>();
		networkCallMethod.Invoke(response => 
		{
			if(response.IsValid == true)
			{
				loadingSubject.OnCompleted();
			}
			else
			{
				loadingSubject.OnError(new Exception("cannot pull data " + typeof(T).FullName));
			}
		});

		return loadingSubject;
	}

	/// <summary>
	/// Adds the Facebook user id and third party id as analytics super properties once login has
	/// filled them.
	/// </summary>
	void UpdateIdsToCloudAnalytics()
	{
		var cloudAnalytics = JellyServiceLocator.CloudAnalytics;
		var facebook = JellyServiceLocator.PirateKingsFacebook;
		cloudAnalytics.AddUpdateSuperProperty("FBID", facebook.UserId);
		cloudAnalytics.AddUpdateSuperProperty("TPID", facebook.ThirdPartyId);
	}

	private static void SetupTheExpirationTime(LoginResponse loginResponse)
	{
		// Sets the expiration time of the Caching system to be 150 days.
		const string expirationKeyName = "ExpirationDelay";
		// Fallback in seconds, 150 × 86,400 = 12,960,000, used when the response lacks the
		// parameter; a non-numeric server value leaves Caching.expirationDelay unchanged.
		const string defaultExpirationValueString = "12960000";

		string expirationValueString = loginResponse.GetDynamicParameterByName(expirationKeyName,
			defaultExpirationValueString);

		int expirationValueInt;
		if (Int32.TryParse(expirationValueString, out expirationValueInt))
		{
			Debugger.Log("Got expiration delay of " + expirationValueInt + " seconds");
			Caching.expirationDelay = expirationValueInt;
		}
		else
		{
			Debugger.Log("Couldn't parse expiration delay: " + expirationValueString, Debugger.LogLevelType.Warn);
		}
	}

	/// <summary>
	/// Leaderboard positions are shown one-based, with -1 when no data is loaded; any exception is
	/// swallowed so tracing cannot stop the scene load.
	/// </summary>
	private void TraceLogTheLoginResult(LoginResponse loginResponse)
	{
		//utility to reconstruct the server login result as seen by the client
		try
		{
			var CurrentAvatarName = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;
			int globalPos = -1;
			int friendsPos = -1;
			var leaderBoardData = JellyServiceLocator.LeaderboardDataManager.LeaderboardData;
			if (leaderBoardData != null)
			{
				globalPos = leaderBoardData.LeaderboardPosition.GlobalPosition + 1;
				friendsPos = leaderBoardData.LeaderboardPosition.FriendsPosition + 1;
			}
			string toTrace = string.Format("Login: name: {0}, key {1}, Island: {2}, cash: {3}, spins: {4}, shields: {5}, slot coins: {6}, has free coin? {7}, current pirate: {8}, leader board global position: {9}, leader board friends position: {10}, facebook friend permissions: {11}"
							 , loginResponse.PlayerMetaData != null ? loginResponse.PlayerMetaData.Name : "<null ref>"
							 , MaskSecret(loginResponse.Key)
							 , loginResponse.Island
							 , loginResponse.PlayerState != null ? loginResponse.PlayerState.Cash : -1
							 , loginResponse.PlayerState != null ? loginResponse.PlayerState.Spins : -1
							 , loginResponse.PlayerState != null ? loginResponse.PlayerState.Shields : -1
							 , loginResponse.SlotSpinTokens
							 , loginResponse.HasFreeSlotSpin 
							 , CurrentAvatarName
							 , globalPos
							 , friendsPos
							 , JellyServiceLocator.PirateKingsFacebook.IsFriendsPermissionGranted);
			JellyServiceLocator.TraceLogManager.WriteEntry(toTrace, "Main");

		}
		catch (System.Exception)
		{

		}
	}

    /// <summary>
    /// The retry popup gets this Preloader and the button timeout, in seconds.
    /// </summary>
    void ShowRetryConnectionPopup()
    {
        const TemplatePopupManager.PopupTemplateType popupType = TemplatePopupManager.PopupTemplateType.RetryConnectionMobile;
        var t = _templatePopupManager.LoadPopupTemplate(popupType, null);

		var popupConfig = TemplateConfigPresets.RetryConnection(this, _retryButtonTimeOutSeconds);

		popupConfig.ApplyToPopup(t);
		JellyServiceLocator.TraceLogManager.WriteEntry("Displaying connection retry popup", "Main");
    }

    void RegisterReferralAnalytics(LoginResponse loginResponse)
    {
        // Absent attribution data only warns; the dictionary is still passed on.
        if (loginResponse.AttributionData == null)
        {
            JellyLog.Log("[Preloader] Got null referral data in login response", LogLevelType.Warn);
        }
        AnalyticsManager.InitializeUserTrackingProperties(loginResponse.AttributionDataDictionary);
    }

    /// <summary>
    /// Runs only after every gated load has completed; it writes the login trace and then switches
    /// to the main scene.
    /// </summary>
    void LoadGameLevel()
    {
		JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.LoadingMainSceneEvent());
        TraceLogTheLoginResult(LoginResponseContainer.LoginResponse);

        SetProgressBarProgress(0.9f);
        #region Level Loading
        SceneManager.LoadScene(PirateKingsSceneIndexes.MAIN_MOBILE_AND_WEB_SCENE_INDEX);
        #endregion Level Loading
    }

    public void SetLoadingBarVisibility(bool visible)
    {
        _loadingBar.gameObject.SetActive(visible);
    }

	/// <summary>
	/// Sends the end event whenever the app is paused, not only when it is closed.
	/// </summary>
	protected void OnApplicationPause(bool didPause)
	{
		//if the app's just been closed:
		if (didPause)
		{
			JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.ApplicationEndEvent());
		}
	}

}
