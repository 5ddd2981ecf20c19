/*
 * Shows or hides a wheel-screen button that plays a rewarded video, and fills its text and
 * background image from the server's wooden-chest language data. When registered, it disables its
 * game object on web or when the chest variable is off. Otherwise it loads the text and image and
 * waits for the tutorial to reach Ended before subscribing to every other event. Wheel spins,
 * transitions, side-menu and top-bar changes, video closes, island sequences and video-count
 * updates all end in UpdateVisabilityAndAvilability. That method asks GetCanShowNavigationButton
 * and either shows the button or hides it.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.GUI.MainMenu;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Helpers;
using PirateKings.Managers.IncentiveManager;
using strange.extensions.mediation.impl;
using UnityEngine;

/// <summary>
/// StrangeIoC mediator for NavFreeChestVideoButtonView; the [Inject] properties are filled before
/// OnRegister runs, so they can be used there.
/// </summary>
public class NavFreeChestVideoButtonMediator : Mediator
{
    [Inject] public CKMClient CkmClient { get; set; }
    [Inject] public NavFreeChestVideoButtonView View { get; set; }
    [Inject] public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }
    [Inject] public IIncentiveManager IncentiveManager { get; set; }
    [Inject] public SideMenuOpenStartSignal SideMenuOpenStartSignal { get; set; }
    [Inject] public SideMenuClosedSignal SideMenuClosedSignal { get; set; }
    [Inject] public WheelSpinStartSignal WheelSpinStartSignal { get; set; }
    [Inject] public WheelSpinEndSignal WheelSpinEndSignal { get; set; }
    [Inject] public ITopWoodBar TopWoodBar { get; set; }
    [Inject] public TransitionManager TransitionManager { get; set; }

    /// <summary>
    /// Tracks whether the side-menu tab is shown or being shown; while false,
    /// GetCanShowNavigationButton always returns false. It starts true in Initialize and is flipped
    /// by the tab show and hide events.
    /// </summary>
    bool _sideMenuTabIsBeingShown;

    public NavFreeChestVideoButtonMediator()
    {
    }

    public override void OnRegister()
    {
        // Both checks run before any subscription, so a disabled button registers no handlers at
        // all.
        bool isChestActive = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        if (RuntimePlatformHelper.IsWeb || isChestActive == false)
        {
            gameObject.SetActive(false);
            return;
        }

        Initialize();
    }

    /// <summary>
    /// Only the tutorial-state and language subscriptions happen here; every other subscription
    /// waits until OnTutorialStateChanged sees the Ended state.
    /// </summary>
    void Initialize()
    {
        SubscribeToTutorialStateChanged();
        SubscribeToServerLanguageSet();
        SetButtonFromLanguageGet();

        _sideMenuTabIsBeingShown = true;
    }

    void SubscribeToGameplayEvents()
    {
        WheelSpinStartSignal.AddListener(OnWheelSpinStart);
        WheelSpinEndSignal.AddListener(OnWheelSpinEnd);
    }

    void SubscribeToButtonClickEvent()
    {
        // Removing the handler before adding it keeps a C# event from holding it twice if this
        // subscribe method runs again; the same pattern is used by the other event subscriptions.
        View.ButtonClicked -= OnButtonClicked;
        View.ButtonClicked += OnButtonClicked;
    }

    void SubscribeToTransitionEndEvent()
    {
        TransitionManager.OnTransitionEnd -= OnTransitionEnd;
        TransitionManager.OnTransitionEnd += OnTransitionEnd;
    }

    void SubscribeToTransitionStartEvent()
    {
        TransitionManager.OnTransitionStart -= OnTransitionStart;
        TransitionManager.OnTransitionStart += OnTransitionStart;
    }

    void SubscribeToMainMenuEvents()
    {
        JellyServiceLocator.MainMenuInterface.HideSideMenuTabStart -= OnHideSideMenuTabStart;
        JellyServiceLocator.MainMenuInterface.HideSideMenuTabStart += OnHideSideMenuTabStart;
        JellyServiceLocator.MainMenuInterface.ShowSideMenuTabStart -= OnShowSideMenuTabStart;
        JellyServiceLocator.MainMenuInterface.ShowSideMenuTabStart += OnShowSideMenuTabStart;

        // These are StrangeIoC signals rather than C# events, so they use AddListener and are
        // paired with RemoveListener in UnsubscribeFromMainMenuEvents.
        SideMenuOpenStartSignal.AddListener(OnSideMenuOpened);
        SideMenuClosedSignal.AddListener(OnSideMenuClosed);
    }

    void OnShowSideMenuTabStart()
    {
        _sideMenuTabIsBeingShown = true;
        UpdateVisabilityAndAvilability();
    }
    
    void OnHideSideMenuTabStart()
    {
        _sideMenuTabIsBeingShown = false;
        UpdateVisabilityAndAvilability();
    }

    void SubscribeToOnVideoCloseEvent()
    {
        IncentiveManager.RewardedVideoClosed -= OnRewardedVideoClosed;
        IncentiveManager.RewardedVideoClosed += OnRewardedVideoClosed;
    }

    void SubscribeToTopWoodBarViewStateChange()
    {
        TopWoodBar.ViewStateChanged -= OnTopWoodBarViewStateChanged;
        TopWoodBar.ViewStateChanged += OnTopWoodBarViewStateChanged;
    }

    void SubscribeTopMenuOpenStateChange()
    {
        JellyServiceLocator.GameplayEventBus.TopMenuOpenStateChange -= OnTopMenuOpenStateChange;
        JellyServiceLocator.GameplayEventBus.TopMenuOpenStateChange += OnTopMenuOpenStateChange;
    }

    void SubscribeToTutorialStateChanged()
    {
        JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
        JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
    }

    void SubscribeToMyIslandTutorialStart()
    {
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart -= OnMyIslandTutorialStart;
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart += OnMyIslandTutorialStart;
    }

    void SubscribeToMyIslandTutorialEnd()
    {
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialEnd -= OnMyIslandTutorialEnd;
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialEnd += OnMyIslandTutorialEnd;
    }

    void SubscibeToMyIslandFinishEnded()
    {
        JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
        JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd += OnFinishIslandSequenceEnd;
    }

    void SubscribeToServerLanguageSet()
    {
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
    }

    void SubscribeToOnUpdateRemaningVideosToday()
    {
        JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
        JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday += OnUpdateRemaningVideosToday;
    }
    
    void OnTutorialStateChanged(TutorialManager.TutorialState formerState, TutorialManager.TutorialState currentState)
    {
        // Only the Ended state acts. It first runs an update with initialUpdate set to true, which
        // ignores an open TopMenu, and then wires up all the remaining handlers.
        if (currentState == TutorialManager.TutorialState.Ended)
        {
            UpdateVisabilityAndAvilability(true);
            SubscribeToButtonClickEvent();
            SubscribeToGameplayEvents();
            SubscribeToTransitionEndEvent();
            SubscribeToTransitionStartEvent();
            SubscribeToMainMenuEvents();
            SubscribeToOnVideoCloseEvent();
            SubscribeToTopWoodBarViewStateChange();
            SubscribeTopMenuOpenStateChange();
            SubscribeToMyIslandTutorialStart();
            SubscribeToMyIslandTutorialEnd();
            SubscibeToMyIslandFinishEnded();
            SubscribeToOnUpdateRemaningVideosToday();
        }
    }

    void OnMyIslandTutorialEnd()
    {
        UpdateVisabilityAndAvilability();
    }

    void OnFinishIslandSequenceEnd()
    {
        UpdateVisabilityAndAvilability();
    }

    /// <summary>
    /// Blocks clicks during a spin; OnWheelSpinEnd turns interaction back on.
    /// </summary>
    void OnWheelSpinStart()
    {
        View.SetInteractable(false);
    }

    void OnWheelSpinEnd(WheelSegmentEconomy economy)
    {
        View.SetInteractable(true);

        // Only cash, spins and shield outcomes refresh visibility, since they can change the spin
        // count compared against min_spins_for_wooden_chest. Other outcomes leave the button as it
        // is, although it is still made interactable again.
        switch (economy.EconomyType)
        {
            case WheelEconomyType.Cash:
            case WheelEconomyType.Spins:
            case WheelEconomyType.Shield:
                UpdateVisabilityAndAvilability();
                break;
        }
    }

    void OnRewardedVideoClosed(bool gotVideoCompletedCallback)
    {
        UpdateVisabilityAndAvilability();
    }

    void OnSideMenuClosed(MainMenuStateType state)
    {
        // While a transition is in progress the refresh is skipped; OnTransitionEnd updates
        // visibility once the wheel state is reached.
        if (TransitionManager.TransitioningState != TransitionManager.TransitionState.None)
        {
            return;
        }

        UpdateVisabilityAndAvilability();
    }

    void OnSideMenuOpened(MainMenuStateType state)
    {
        View.HideButton();
    }

    void OnTransitionStart(TransitionManager.TransitionState startState, TransitionManager.TransitionState endState, float animationLength)
    {
        // A transition ending in None does not hide the button; any other target state hides it
        // until OnTransitionEnd decides again.
        if (endState == TransitionManager.TransitionState.None)
        {
            return;
        }

        View.HideButton();
    }

    void OnTransitionEnd(TransitionManager.TransitionState endState)
    {
        bool isWheelState = endState == TransitionManager.TransitionState.Wheel;
        // The button is refreshed only when the screen lands on the wheel and the side-menu tab is
        // visible or about to be shown.
        bool isButtonVisible = JellyServiceLocator.MainMenuInterface.IsTabVisible || _sideMenuTabIsBeingShown;
        if (isWheelState && isButtonVisible)
        {
            UpdateVisabilityAndAvilability();
        }
    }

    void OnTopMenuOpenStateChange(bool isOpen)
    {
        UpdateVisabilityAndAvilability();
    }

    void OnButtonClicked()
    {
        // Trigger and Placement are set on the shared signal instance before Dispatch, so
        // listeners read them as the video's context.
        PlayVideoSignal.Trigger = IncentiveTrigger.WheelScreen;
        PlayVideoSignal.Placement = RewardedVideoPlacementType.MainscreenRV;
        PlayVideoSignal.Dispatch();
    }

    void OnMyIslandTutorialStart()
    {
        View.HideButton();
    }

    void OnServerLanguageSet(SetLanguageResponse response)
    {
        // On a missing, invalid or chest-less response, only an error is logged, and the current
        // text and image stay in place.
        if (response == null || response.IsValid == false || response.WoodenChest == null)
        {
            Debug.LogError("Free Chest Menu Button set-language response failed");
            return;
        }

        OnServeLangugeEvents(response.WoodenChest);
    }

    void OnServeLangugeEvents(ChestClientData chestClientData)
    {
        SetDynamicText(chestClientData.NavText);
        SetDynamicImage(chestClientData.NavBackgroundImage);
    }

    void OnUpdateRemaningVideosToday()
    {
        UpdateVisabilityAndAvilability();
    }

    void SetButtonFromLanguageGet()
    {
        // Reads the chest data already held by the language manager; when it is null, the view
        // falls back to its default image and text.
        ChestClientData chestClientData = JellyServiceLocator.LanguageManager.WoodenChestData;
        if (chestClientData == null)
        {
            Debug.LogError("Free Chest Nav Button get-language response failed");
            View.SetDefaultButtonImage();
            View.SetButtonDefaultText();
            return;
        }

        OnServeLangugeEvents(chestClientData);
    }

    void SetDynamicImage(string imageUrl)
    {
        ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
        IFileCacheManager fileCacheManager = JellyServiceLocator.FileCacheManager;
        // The sprite arrives through a callback, so it is applied only if View.IsAlive() holds
        // when the callback runs.
        DynamicImage.SetDynamicImage(imageUrl, coroutineService, fileCacheManager, (sprite) =>
        {
            if (View.IsAlive())
            {
                View.SetButtonImage(sprite);
            }
        });
    }

    void SetDynamicText(string dynamicText)
    {
        View.SetButtonText(dynamicText);
    }

    void OnTopWoodBarViewStateChanged(TopWoodBarViewState topbarViewState)
    {
        // Any state other than Open triggers a refresh; opening the bar does not run one here,
        // though an open bar makes GetCanShowNavigationButton return false.
        if (topbarViewState != TopWoodBarViewState.Open)
        {
            UpdateVisabilityAndAvilability();
        }
    }

    void UpdateVisabilityAndAvilability(bool initialUpdate = false)
    {
        // When the button is shown, the manager's WasVideoAvilableInSession flag is set to true;
        // this method never sets it back to false.
        bool canShowNavigationButton = GetCanShowNavigationButton(initialUpdate);
        SetButtonVisibillity(canShowNavigationButton);

        if (canShowNavigationButton == false)
        {
            return;
        }

        IncentiveManager.WasVideoAvilableInSession = true;
    }

    /// <summary>
    /// Checks run in order and the first one that fails returns false: finish-island treasure
    /// playing, side-menu tab hidden, top bar showing, negative chest threshold, no video or
    /// main-screen cap reached, too many spins, and finally whether the current state is Wheel.
    /// </summary>
    bool GetCanShowNavigationButton(bool initialUpdate)
    {
        bool isFinishIslanPlaying = FinishIslandTreasure.Instance.IsPlaying;
        if (isFinishIslanPlaying)
        {
            return false;
        }

        if (_sideMenuTabIsBeingShown == false)
        {
            return false;
        }

        // Because && binds tighter than ||, this reads as ViewState == Open || (TopMenu open &&
        // !initialUpdate). On the first update an open TopMenu is ignored, but an open wood bar
        // still hides the button.
        bool isShowingTopBar = TopWoodBar.ViewState == TopWoodBarViewState.Open || TopMenu.Instance.IsOpen && !initialUpdate;
        if (isShowingTopBar)
        {
            return false;
        }

        int minSpinsToDisplayFreeChest = LoginResponseContainer.LoginResponse.Variables.min_spins_for_wooden_chest;
        // A negative threshold turns the button off entirely.
        if (minSpinsToDisplayFreeChest < 0)
        {
            return false;
        }

        bool isVideoAvailable = IncentiveManager.IsVideosAvailable;
        bool reachedMainscreenRvCap = IncentiveManager.ReachedMainscreenRVMaxCap;
        bool shouldShowVideo =
                   isVideoAvailable
                && reachedMainscreenRvCap == false;

        if (shouldShowVideo == false)
        {
            return false;
        }

        // Shown only while the spin count is at or below the threshold. For example, with a
        // threshold of 10, a player with 10 spins passes this check and a player with 12 does not.
        if (CkmClient.LatestPlayerImage.Spins > minSpinsToDisplayFreeChest)
        {
            return false;
        }

        return TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel;
    }

    void SetButtonVisibillity(bool shouldShow)
    {
        if (shouldShow)
        {
            View.ShowButton();
        }
        else
        {
            View.HideButton();
        }
    }

    /// <summary>
    /// Removes the handlers added in OnRegister and OnTutorialStateChanged. The last two lines
    /// cover the island-end and finish-sequence handlers, which have no unsubscribe helper of their
    /// own.
    /// </summary>
    public override void OnRemove()
    {
        UnsubscribeFromGameplayEvents();
        UnsubscribeFromButtonClickEvent();
        UnsubscribeFromTransitionEndEvent();
        UnsubscribeFromTransitionStartEvent();
        UnsubscribeFromMainMenuEvents();
        UnsubscribeFromVideoCloseEvent();
        UnsubscribeToShowHideTopBarSignal();
        UnsubscribeTopMenuOpenStateChange();
        UnsubscribeToTutorialStateChanged();
        UnsubscribeToMyIslandTutorialState();
        UnsubscribeToServerLanguageSet();
        UnsubscribeToOnUpdateRemaningVideosToday();

        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialEnd -= OnMyIslandTutorialEnd;
        JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
    }

    void UnsubscribeFromGameplayEvents()
    {
        WheelSpinStartSignal.RemoveListener(OnWheelSpinStart);
        WheelSpinEndSignal.RemoveListener(OnWheelSpinEnd);
    }

    void UnsubscribeFromButtonClickEvent()
    {
        View.ButtonClicked -= OnButtonClicked;
    }

    void UnsubscribeFromTransitionEndEvent()
    {
        // These TransitionManager removals are guarded by a null check; the other removals here
        // are not.
        if (TransitionManager != null)
        {
            TransitionManager.OnTransitionEnd -= OnTransitionEnd;
        }
    }

    void UnsubscribeFromTransitionStartEvent()
    {
        if (TransitionManager != null)
        {
            TransitionManager.OnTransitionStart -= OnTransitionStart;
        }
    }

    void UnsubscribeFromVideoCloseEvent()
    {
        IncentiveManager.RewardedVideoClosed -= OnRewardedVideoClosed;
    }

    void UnsubscribeToShowHideTopBarSignal()
    {
        TopWoodBar.ViewStateChanged -= OnTopWoodBarViewStateChanged;
    }

    void UnsubscribeTopMenuOpenStateChange()
    {
        JellyServiceLocator.GameplayEventBus.TopMenuOpenStateChange -= OnTopMenuOpenStateChange;
    }

    void UnsubscribeToTutorialStateChanged()
    {
        JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
    }

    void UnsubscribeToMyIslandTutorialState()
    {
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart -= OnMyIslandTutorialStart;
    }

    void UnsubscribeToServerLanguageSet()
    {
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
    }

    void UnsubscribeToOnUpdateRemaningVideosToday()
    {
        JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
    }

    void UnsubscribeFromMainMenuEvents()
    {
        JellyServiceLocator.MainMenuInterface.HideSideMenuTabStart -= OnHideSideMenuTabStart;
        JellyServiceLocator.MainMenuInterface.ShowSideMenuTabStart -= OnShowSideMenuTabStart;
        // Mirrors the AddListener calls in SubscribeToMainMenuEvents.
        SideMenuOpenStartSignal.RemoveListener(OnSideMenuOpened);
        SideMenuClosedSignal.RemoveListener(OnSideMenuClosed);
    }
}
