/*
 * Shows a side-menu button for watching a rewarded video to get a free chest, but only off the web
 * and when the server login flag enables it. When enabled, it subscribes to button clicks, the
 * side menu opening, server language responses and remaining-video updates. It keeps a
 * notification icon in step with whether a video is available and still under the mainscreen cap.
 * Button text and image come from the chest data in the language data: first from the language
 * manager's stored data at setup, then from each server language-set response. A click either
 * dispatches the play-video signal or waits to show a "no free video" popup until the side menu
 * closes onto the map menu or a running transition ends.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Facebook.MiniJSON;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.GUI;
using PirateKings.GUI.MainMenu;
using PirateKings.Managers;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Helpers;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;
using strange.extensions.mediation.impl;

public class MenuFreeChestVideoButtonMediator : Mediator
{
  #region INJECT
  [Inject]
  public MenuFreeChestVideoButtonView View { get; set; }
  [Inject]
  public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }
  [Inject]
  public IPopupManager PopupManager { get; set; }
  [Inject]
  public IIncentiveManager IncentiveManager { get; set; }
  [Inject]
  public IMainMenuInteractionInterface MainMenuController { get; set; }
  #endregion // INJECT

  #region UNITY CALLS
  /// <summary>
  /// Runs when the mediator is registered with its view. Each path either hides the button and
  /// returns, or goes through Initialize, so a hidden button has no event handlers attached.
  /// </summary>
  public override void OnRegister()
  {
    // in web, currently wooden chest video does not show
    // we are trying to deliver latest client while not active any irrelevant features in web
    if (RuntimePlatformHelper.IsWeb)
    {
      View.SetButtonActiveState(false);
      return;
    }
    if (LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277)
    {
      Initialize();
    }
    else
    {
      View.SetButtonActiveState(false);
    }
  }

  #endregion // UNITY CALLS

  #region INITIALIZATION
  /// <summary>
  /// Each Subscribe helper removes its handler before adding it, so calling Initialize more than
  /// once still leaves one copy of each handler.
  /// </summary>
  private void Initialize()
  {
    View.SetButtonActiveState(true);
    SubscribeToButtonClickEvent();
    SubscribeToMenuOpen();
    SubscribeToServerLanguageSet();
    SubscribeToOnUpdateRemaningVideosToday();
    // The last two calls set the icon, text and image from current values, so the button is
    // correct before any subscribed event fires.
    SetNotification();
    SetButtonFromLanguageGet();
  }

  #endregion // INITIALIZATION

  #region EVENT RECEIVERS

  private void OnSideMenuOpened(MainMenuStateType mainMenuState)
  {
    // The event passes every menu state; only the fully opened side menu refreshes the icon.
    if (mainMenuState != MainMenuStateType.SideMenuOpened) return;
    SetNotification();
  }

  private void OnUpdateRemaningVideosToday()
  {
    SetNotification();
  }

  private void OnServerLanguageSet(SetLanguageResponse response)
  {
    // A null response, a response flagged invalid, or one with no chest data all reset the button
    // to the view's default image and text instead of applying partial data.
    if (response == null || !response.IsValid || response.WoodenChest == null)
    {
      Debug.LogError("Free Chest Menu Button set-language response failed");
      View.SetDefaultButtonImage();
      View.SetButtonDefaultText();
      return;
    }
    OnServeLangugeEvents(response.WoodenChest);
  }

  private void SetButtonFromLanguageGet()
  {
    // Unlike the server response path, a null here only logs and leaves the button unchanged; a
    // later ServerLanguageSet response can still fill it in.
    var woodenChestData = JellyServiceLocator.LanguageManager.WoodenChestData;

    if (woodenChestData == null)
    {
      Debug.LogError("Free Chest Menu Button get-language response failed");
      return;
    }

    OnServeLangugeEvents(woodenChestData);
  }

  /// <summary>
  /// The text is applied at once, while the image is fetched through DynamicImage and applied later
  /// in a callback.
  /// </summary>
  private void OnServeLangugeEvents(ChestClientData chestClientData)
  {
    SetDynamicText(chestClientData.MenuText);
    SetDynamicImage(chestClientData.MenuBackgroundImage);
  }

  #endregion // EVENT RECEIVERS

  #region METHODS

  /// <summary>
  /// Both checks are read once and passed to the trace log, so the entry records which one failed;
  /// for example, available true and under max cap false means the cap was reached.
  /// </summary>
  private void OnPlayButtonClick()
  {
    var isVideoAvilable = IncentiveManager.IsVideosAvailable;
    var isUnderMaxCap = !IncentiveManager.ReachedMainscreenRVMaxCap;
    if (isVideoAvilable && isUnderMaxCap)
    {
      // Trigger and Placement are set as properties on the injected signal before Dispatch,
      // because the dispatch itself carries no arguments.
      PlayVideoSignal.Trigger = IncentiveTrigger.Menu;
      PlayVideoSignal.Placement = RewardedVideoPlacementType.MainscreenRV;
      PlayVideoSignal.Dispatch();
    }
    else
    {
      TraceLogNoVideoAvilable(isVideoAvilable, isUnderMaxCap);
      ShowNoVideoPopupWhenReady();
    }
  }

  private void TraceLogNoVideoAvilable(bool isVideoAvilable, bool isUnderMaxCap)
  {
    var logMsg =  string.Format("Video didn't play, video available: {0}, under max cap: {1}", isVideoAvilable, isUnderMaxCap);
    JellyServiceLocator.TraceLogManager.WriteEntry(logMsg, "Main");
  }

  /// <summary>
  /// Neither branch shows the popup at once: with no transition running it waits for the side menu
  /// to close, and otherwise it waits for the transition to end.
  /// </summary>
  private void ShowNoVideoPopupWhenReady()
  {
    if (!TransitionManager.Instance.IsTransitioning)
    {
      SubscribeToMenuClosedEvent();
    }
    else
    {
      SubscribeToTransitionEndEvent();
    }
  }

  private void SubscribeToButtonClickEvent()
  {
    View.ButtonClicked -= OnPlayButtonClick;
    View.ButtonClicked += OnPlayButtonClick;
  }

  private void SubscribeToMenuOpen()
  {
    MainMenuController.SideMenuOpened -= OnSideMenuOpened;
    MainMenuController.SideMenuOpened += OnSideMenuOpened;
  }

  private void SubscribeToServerLanguageSet()
  {
    JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
    JellyServiceLocator.GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
  }

  private void SubscribeToTransitionEndEvent()
  {
    TransitionManager.Instance.OnTransitionEnd += ShowNoFreeVideoPopup;
  }

  private void SubscribeToMenuClosedEvent()
  {
    MainMenuController.SideMenuClosed -= ShowNoFreeVideoPopup;
    MainMenuController.SideMenuClosed += ShowNoFreeVideoPopup;
  }

  private void SubscribeToOnUpdateRemaningVideosToday()
  {
    JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
    JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday += OnUpdateRemaningVideosToday;
  }

  /// <summary>
  /// This overload runs on every side-menu close. Only a close that lands on MapMenu shows the
  /// popup and removes the handler, so other closes leave it waiting.
  /// </summary>
  private void ShowNoFreeVideoPopup(MainMenuStateType state)
  {
    if (state != MainMenuStateType.MapMenu) return;
    PopupManager.ShowPopup(PopupNamesType.NoFreeChestVideo);
    JellyServiceLocator.MainMenuInterface.SideMenuClosed -= ShowNoFreeVideoPopup;

  }

  /// <summary>
  /// Only TransitionState.None counts as finished. The handler removes itself after showing the
  /// popup once.
  /// </summary>
  private void ShowNoFreeVideoPopup(TransitionManager.TransitionState state)
  {
    if (state != TransitionManager.TransitionState.None) return;
    PopupManager.ShowPopup(PopupNamesType.NoFreeChestVideo);
    TransitionManager.Instance.OnTransitionEnd -= ShowNoFreeVideoPopup;
  }

  /// <summary>
  /// Uses the same two checks as OnPlayButtonClick, so the icon shows exactly when a click at that
  /// moment would play a video.
  /// </summary>
  private void SetNotification()
  {
    var isVideoAvilable = IncentiveManager.IsVideosAvailable && (!IncentiveManager.ReachedMainscreenRVMaxCap);
    if (isVideoAvilable)
    {
      View.ShowNotificationIcon();
    }
    else
    {
      View.HideNotificationIcon();
    }
  }

  private void SetDynamicImage(string imageUrl)
  {
    var coroutine = JellyServiceLocator.CoroutineService;
    var fileCache = JellyServiceLocator.FileCacheManager;
    // The sprite arrives in a callback, possibly later, so it is applied only if View.IsAlive()
    // still reports true at that point.
    DynamicImage.SetDynamicImage(imageUrl, coroutine, fileCache, sprite =>
    {
      if (View.IsAlive())
      {
        View.SetButtonImage(sprite);
      }
    });
  }

  private void SetDynamicText(string dynamicText)
  {
    View.SetButtonText(dynamicText);
  }

  #endregion // METHODS

  #region REGISTRATIONS

  /// <summary>
  /// Removes the handlers for clicks, side-menu open and close, server language set and
  /// remaining-video updates.
  /// </summary>
  public override void OnRemove()
  {
    UnsubscribeToButtonClickEvent();
    UnsubscribeToMenuOpen();
    UnsubscribeToMenuClose();
    UnsubscribeToServerLanguageSet();
    UnubscribeToOnUpdateRemaningVideosToday();
  }

  private void UnsubscribeToButtonClickEvent()
  {
    View.ButtonClicked -= OnPlayButtonClick;
  }

  private void UnsubscribeToMenuOpen()
  {
    MainMenuController.SideMenuOpened -= OnSideMenuOpened;
  }

  private void UnsubscribeToMenuClose()
  {
    MainMenuController.SideMenuClosed -= ShowNoFreeVideoPopup;
  }

  private void UnsubscribeToServerLanguageSet()
  {
    JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
  }

  private void UnubscribeToOnUpdateRemaningVideosToday()
  {
    JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
  }

  #endregion // REGISTRATIONS
}
