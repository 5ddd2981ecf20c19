/*
 * Runs the preloader scene's login step and the hand-off into the game. In the preloader scene,
 * Awake shows either the plain loading view or a login-buttons popup. The Play and Facebook
 * buttons, the save-conflict popup and the Game Center callback each lead to the Preloader
 * continuing or connecting. Show later fades out the preloader with input locked; InitiateGame
 * then sets up game systems from the stored login response and picks a start path, and CleanUpCoro
 * removes the preloader objects in timed steps.
 */
using System.Collections;
using PirateKings;
using PirateKings.Managers.Analytics;
using MideRel;
using PirateKings.CloudAnalytics.EventTypes;
using MideRel.Logs;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;
using PirateKings.Game.Gameplay;

/// <summary>
/// Loads all the managers in the first scene.
/// </summary>
public class GameMidLoad : MonoBehaviour
{
    /// <summary>
    /// Chooses which of the two preloader view objects ChangePreloaderView turns on.
    /// </summary>
    public enum PreloaderView
    {
        NoButtons,
        WithButtons
    }

    [SerializeField]
    private GameObject _loadingCamera;
    [SerializeField]
    private CanvasGroup _fadeOutCanvasGroup;
    [SerializeField]
    private GameObject _preloaderViewWithButtons;
    [SerializeField]
    private GameObject _preloaderViewNoButtons;
    [SerializeField]
    private GameObject _preloaderCanvas;
    [SerializeField]
    // This might be null if we are loading.
    private Preloader _preloader;
    [SerializeField]
    private GameObject _preloaderCamera;
    /// <summary>
    /// Length in seconds of the fade that FadeOutPrelogin plays.
    /// </summary>
    [SerializeField]
    private float _fadeOutTime = 1.0f;

    [SerializeField]
    private TemplatePopupManager _templatePopupManager;
    /// <summary>
    /// Passed into the login-controls popup preset along with the two button handlers.
    /// </summary>
    public Color PrevNameColor;

    //related to showing login buttons
    private PirateKings.Input.InputLockObject _inputLock;
    /// <summary>
    /// The open login-buttons popup, cleared by OnLoginButtonsPopupClose.
    /// </summary>
    private TemplatePopupTemplate _loginBtnsPopup;

    /// <summary>
    /// Static, so it outlives this object; ConnectToFacebook sets it true and ContinueLocalGame
    /// sets it false.
    /// </summary>
    public static bool DidConnectToFacebook { get; private set; }

    private void Awake()
    {
        // Taken first in Awake as the loading start; TraceLogLoadingTime later writes the
        // stamper's totals.
        LoginTimeAnalyticsStampper.LoadingStartTime = Time.unscaledTime;

        //If this is the preloader level
        if (Application.loadedLevel == PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX)
        {
            //If login is not required then just change preloader view
            if (SaveManager.IsConnectedRegular || SaveManager.IsConnectedToFacebook)
            {
                // A player already connected by regular or Facebook login skips the login buttons.
                ChangePreloaderView(PreloaderView.NoButtons);
            }
            else
            {
                _preloader.SetLoadingBarVisibility(false);
                ShowLoginControlButtons();
            }
        }
    }

    /// <summary>
    /// Instantiate the new preloader and replace variables with new objects
    /// </summary>
    /// <param name="view"></param>
    private void ChangePreloaderView(PreloaderView view)
    {
        // The fade group starts opaque and blocks raycasts, and stays so until OnFadeOutTweenEnd.
        _fadeOutCanvasGroup.alpha = 1;
        _fadeOutCanvasGroup.blocksRaycasts = true;

        // Any other value leaves both views as they are.
        switch (view)
        {
            case PreloaderView.NoButtons:
                _preloaderViewNoButtons.SetActive(true);
                _preloaderViewWithButtons.SetActive(false);
                break;
            case PreloaderView.WithButtons:
                _preloaderViewNoButtons.SetActive(false);
                _preloaderViewWithButtons.SetActive(true);
                break;
        }
    }

    private void TraceLogLoadingTime()
    {
        string logText = string.Format("Total loading time: {0} Total login buttons show time {1}",
                LoginTimeAnalyticsStampper.TotalPreloginLoadingSecs,
                LoginTimeAnalyticsStampper.TotalPreloginButtonsShowSecs);
        JellyServiceLocator.TraceLogManager.WriteEntry(logText);
    }

    #region Login conflicts

    public void ShowLoginControlButtons()
    {
        // Paired with StampLoginButtonShowTime in OnLoginButtonsPopupClose to measure how long the
        // buttons stay up.
        LoginTimeAnalyticsStampper.LoginButtonsShowStartTime = Time.unscaledTime;

        ChangePreloaderView(PreloaderView.WithButtons);
        _preloader.SetLoadingBarVisibility(false);

        var popupType = TemplatePopupManager.PopupTemplateType.LoginControls;
        _loginBtnsPopup = _templatePopupManager.LoadPopupTemplate(popupType);

        // The preset wires ClickedPlay and ClickedFB as the popup's button handlers.
        var config = TemplateConfigPresets.LoginControls(ClickedPlay, ClickedFB, PrevNameColor);
        config.ApplyToPopup(_loginBtnsPopup);
        _loginBtnsPopup.RegisterOnClose(OnLoginButtonsPopupClose);
    }

    private void OnLoginButtonsPopupClose()
    {
        LoginTimeAnalyticsStampper.StampLoginButtonShowTime();
        _loginBtnsPopup = null;
    }

    public void ReadMorePressed()
    {
        ExternalLinkManager.OpenGameCenterHelp();
        // After opening the help page, the login buttons are loaded again as a fresh popup.
        CanceledGameCenter();
    }

    public void CanceledGameCenter()
    {
        ShowLoginControlButtons();
    }

    /// <summary>
    /// Continues the local game, or asks the player to resolve a conflict with a higher saved login.
    /// </summary>
    private void ClickedPlay()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new LoginButtonsPressedEvent(LoginButtonsPressedEvent.LoginEnumType.Play));
        // When a higher saved login exists, the player chooses between ContinueSavedGame and
        // StartNewGame; otherwise loading goes on as a local player.
        if (Preloader.CheckForHigherLogin())
        {
            var popupType = TemplatePopupManager.PopupTemplateType.GameSaveConflict;
            var conflictPopup = _templatePopupManager.LoadPopupTemplate(popupType);

            var config = TemplateConfigPresets.GameSaveConflict(ContinueSavedGame, StartNewGame);
            config.ApplyToPopup(conflictPopup);
        }
        else
        {
            ContinueLocalGame();
        }
    }

    private void ContinueLocalGame()
    {
        // Clears both the static flag and the saved Facebook flag, so the preloader continues
        // without Facebook.
        DidConnectToFacebook = false;
        SaveManager.IsConnectedToFacebook = false;
        _preloader.ContinueLoading();
    }

    private void ContinueSavedGame()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new GameConflictEvent(GameConflictEvent.GameConflictType.ContinueSavedGame));

        // If HighestLoginSaved is neither Facebook nor GameCenter, neither branch runs and nothing
        // follows.
        if (SaveManager.HighestLoginSaved == SaveManager.SavedLoginType.Facebook)
        {
            ConnectToFacebook();
        }
        else if(SaveManager.HighestLoginSaved == SaveManager.SavedLoginType.GameCenter)
        {
            // The handler is subscribed before Initialize, so a result raised during that call
            // still reaches GameCenterCallback.
            GameCenterManager.OnFinishedAuthentication += GameCenterCallback;
            GameCenterManager.Initialize();
        }
    }

    private void StartNewGame()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new GameConflictEvent(GameConflictEvent.GameConflictType.StartNewGame));

        // SaveLoginState overwrites these values again on the next valid server response.
        SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.None;
        SaveManager.HighestLoginRank = -1;

        ContinueLocalGame();
    }
    #endregion

    /// <summary>
    /// Clicked the facebook connect button
    /// </summary>
    public void ClickedFB()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new LoginButtonsPressedEvent(LoginButtonsPressedEvent.LoginEnumType.Fb));
        // Shows the bar again, since ShowLoginControlButtons hid it.
        _preloader.SetLoadingBarVisibility(true);
        ConnectToFacebook();
    }

    public void ConnectToFacebook()
    {
        JellyLog.Log("GameMidLoad: Connecting to FB");
        DidConnectToFacebook = true;
        // Saved as the in-game connect saves it, so loading goes on as the Facebook player.
        SaveManager.IsConnectedToFacebook = true;
        _preloader.ConnectToFacebook();
    }

    /// <summary>
    /// Game center connected
    /// </summary>
    /// <param name="success"></param>
    private void GameCenterCallback(bool success)
    {
        // Unsubscribes first, so a later authentication result does not run this again.
        GameCenterManager.OnFinishedAuthentication -= GameCenterCallback;
        if (success == true)
        {
            //This must be set before continuing
            SaveManager.IsConnectedToGameCenter = true;
            ContinueLocalGame();
        }
        else
        {
            // On failure an error popup opens; its preset gets this object itself, not separate
            // handlers.
            var popupType = TemplatePopupManager.PopupTemplateType.GameCenterError;
            var gcErrorPopup = _templatePopupManager.LoadPopupTemplate(popupType);

            var config = TemplateConfigPresets.GameCenterError(this);
            config.ApplyToPopup(gcErrorPopup);
        }
    }

    /// <summary>
    /// Runs once from InitiateGame and then on every server response. The login type and name are
    /// read from LoginResponseContainer, not from the argument, while the rank comes from the
    /// argument. Facebook takes priority over Game Center. A missing name or player state leaves
    /// the earlier saved value in place.
    /// </summary>
    private void SaveLoginState(BaseServerResponse serverResponse)
    {
        //Ignore invalid responses
        if (serverResponse == null || !serverResponse.IsValid)
        {
            return;
        }

        // Determine highest login the player has achieved (for save conflict resolution)
        if (LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
        {
            SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.Facebook;
        }
        else if (GameCenterManager.IsUserAuthenticated)
        {
            SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.GameCenter;
        }
        else
        {
            SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.None;
        }

        if (LoginResponseContainer.LoginResponse.PlayerMetaData != null)
        {
            SaveManager.HighestLoginUserName = LoginResponseContainer.LoginResponse.PlayerMetaData.Name;
        }

        if (serverResponse.PlayerState != null)
        {
            SaveManager.HighestLoginRank = serverResponse.PlayerState.RankPoints;
        }
    }

    public void Show()
    {
        // The completed-island GUI is set up before the fade begins.
        JellySingletonHolder<CompletedIslandGUIManager, CompletedIslandGUIManager>.Instance.SetUp();

        FadeOutPrelogin();
    }

    private void FadeOutPrelogin()
    {
        // The tween component sits on this object and is destroyed with it in CleanUpSelf.
        ValueToTween valueTween = gameObject.AddComponent<ValueToTween>();
        valueTween.OnValueChanged += OnFadeOutTweenChange;
        valueTween.OnTweenComplete += OnFadeOutTweenEnd;
        //Avoid shortest easing function back as it might go under 0 and the fade will be buggy
        valueTween.Play(0, 1, _fadeOutTime, Easing.EaseType.EaseOutBack, 0.3f);
        // Fills the progress bar as the fade starts.
        _preloader.SetProgressBarProgress(1);

        //Block the player from interacting with the taps until the Preloader has finished
        _inputLock = JellyServiceLocator.InputManager.LockInput(new PirateKings.Input.InputLockRequest(PirateKings.Input.InputMode.None, name, "FadeOutPrelogin"));
    }

    private void OnFadeOutTweenChange(float v)
    {
        // Maps tween progress to opacity, e.g. v 0.25 gives alpha 0.75 and v 1 gives 0.
        _fadeOutCanvasGroup.alpha = 1 - v;
    }

    private void OnFadeOutTweenEnd()
    {
        // Input and raycasts are released before InitiateGame, so the game UI it brings up can
        // take touches.
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        _fadeOutCanvasGroup.blocksRaycasts = false;

        InitiateGame();
        // Cleanup starts only after the game has been initiated.
        CleanUp();
    }

    private void CleanUp()
    {
        StartCoroutine(CleanUpCoro());
    }

    /// <summary>
    /// Spaces the teardown 0.2 s apart: canvas, then preloader reference, then camera, then this
    /// object, about 0.6 s in all, and finally asks Unity to unload unused assets.
    /// </summary>
    private IEnumerator CleanUpCoro()
    {
        CleanUpCanvas();
        yield return new WaitForSeconds(0.2f);
        CleanUpPreloader();
        yield return new WaitForSeconds(0.2f);
        CleanUpLoadingCamera();
        yield return new WaitForSeconds(0.2f);
        CleanUpSelf();
        yield return Resources.UnloadUnusedAssets();
    }

    private void CleanUpPreloader()
    {
        // Only drops the reference; no object is destroyed here.
        _preloader = null;
    }

    private void CleanUpCanvas()
    {
        Destroy(_preloaderCanvas);
        _preloaderCanvas = null;
    }

    private void CleanUpLoadingCamera()
    {
        Destroy(_preloaderCamera);
        _preloaderCamera = null;
    }

    private void CleanUpSelf()
    {
        // Destroying this object also runs OnDestroy, which removes the static event handlers that
        // are not meant to outlive the preloader.
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets up game systems from the stored login response. It then starts at most one special
    /// start path: the tutorial, the islands tutorial, or a stored attack or steal. Last, it queues
    /// start-up popups, which are shown only when no such path took over.
    /// </summary>
    private void InitiateGame()
    {
        //makes a request to incentive manager to process incentives associated with game loading
        var incentiveManager = JellyServiceLocator.IncentiveManager;
        incentiveManager.RegisterGameLoad();

        //register for locked island notifications
        JellyServiceLocator.MainMenuInterface.AddLockedIslandsNotification();

        //This must be called after the player id has been set
        PirateKingsTraceLogHelper.Initialize();

        LoginResponse response = LoginResponseContainer.LoginResponse;
        JellyServiceLocator.FastSpinController.SetupController(response);
        JellyServiceLocator.AutoSpinController.SetupController(response);

        TraceLogLoadingTime();
        // Saves login state once from the login response. The handler is removed before it is
        // added, so a repeated InitiateGame leaves a single subscription.
        SaveLoginState(response);
        //Clear out any old listeners and setup new ones
        CkmClient.OnServerResponse -= SaveLoginState;
        CkmClient.OnServerResponse += SaveLoginState;
        
        // Set by every special start path, so the promotional icon and queued popups are skipped
        // when one of them takes over.
        bool startedTutorial = false;
        // Compares by int value, so the check covers every tutorial state ordered from
        // Start_SpinningSlotMachine to Start_ViewingAttackingComplete inclusive.
        if ( (int)TutorialManager.Instance.CurrentState >= (int)TutorialState.Start_SpinningSlotMachine &&
             (int)TutorialManager.Instance.CurrentState <= (int)TutorialState.Start_ViewingAttackingComplete   )
        {
            startedTutorial = true;
            JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
        }
        else if (JellySingletonHolder<CompletedIslandsTutorial, CompletedIslandsTutorial>.Instance.TryStartingIslandsTutorial())
        {
            startedTutorial = true;
        }
        else if (response.StoredAttackOrSteal != null)
        {
            SpinWheelResponse storedAttack = response.StoredAttackOrSteal;
            int slotId = response.StoredAttackOrSteal.SlotId;
            WheelSegmentEconomy attackOrStealEconomy = CkmClient.LatestWheelEconomy.GetEconomyForSlot(slotId);
            startedTutorial = true;

            if (attackOrStealEconomy.EconomyType == WheelEconomyType.Attack)
            {
                AnalyticsManager.LogAttackStarted(true);
                JellySingletonHolder<AttackManager, AttackManager>.Instance.BeginAttackSequence(storedAttack, true);
            }
            else if (attackOrStealEconomy.EconomyType == WheelEconomyType.Steal)
            {
                AnalyticsManager.LogStealStarted(true);
                JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(JellySingletonHolder<IslandManager, IslandManager>.Instance.SetStealIslands(storedAttack.StealIslands));
                JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(JellySingletonHolder<TalviVoBar, TalviVoBar>.Instance.ShowParticles(0));
                JellySingletonHolder<GameManager, GameManager>.Instance.BeginStealSequence(true);
            }
        }

        // The Facebook bonus is queued only if the bonus was received and the player has spun at
        // least once (TotalSpins 0 leaves it unqueued). The daily bonus is queued only outside the
        // tutorial, the promotional popup always, and news when unread count is above 0.
        LoginResponseContainer.IsFacebookConnectedQueued = response.DidReceiveFBBonus && response.PlayerState.TotalSpins > 0;
        LoginResponseContainer.IsDailyBonusQueued = response.HasFreeSlotSpin && !TutorialManager.Instance.InTutorial;;
        LoginResponseContainer.IsPromotionalQueued = true;
        LoginResponseContainer.AreNewsQueued = JellySingletonHolder<NewsManager, NewsManager>.Instance.UnreadNewsCount > 0;

        if (!startedTutorial)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPromotionalIcon();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
            JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.UpdateVisibility();
        }

        // The loading camera is removed 0.2 s later, apart from the CleanUpCoro sequence.
        StartCoroutine(DestroyLoadingCamera());
    }

    private IEnumerator DestroyLoadingCamera()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(_loadingCamera);
    }

    public void UpdateClientClicked()
    {
        ExternalLinkManager.OpenAppInStore();
    }

    /// <summary>
    /// Removes the Game Center handler in case authentication never reported back.
    /// </summary>
    protected void OnDestroy()
    {
        // SaveLoginState stays subscribed, so the login state follows every later server response.
        GameCenterManager.OnFinishedAuthentication -= GameCenterCallback;
    }

    /// <summary>
    /// Resolved from the service locator on each access.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }
}
