/*
 * Drives a promotional navigation icon whose content comes from the login response. On
 * registration it subscribes to gameplay, main menu, wheel and view events, then starts a
 * coroutine that validates the icon data, downloads its image and sets up an optional countdown.
 * The view is destroyed when the data is invalid or the download yields no texture. Until that
 * coroutine finishes successfully, _isInitializedAndValid stays false, so show or hide requests
 * routed through ShowView or HideView are ignored. After that, menu, transition and tutorial
 * events toggle visibility, wheel spins toggle interactivity, and clicks open the promo popup or a
 * premium store depending on the promotion type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Services.ABTests;
using PirateKings.Assets.Scripts.Framework.Views.NavButtons;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.NavButtons
{
    public class PromotionalNavButtonMediator : Mediator
    {
        /// <summary>
        /// Passed to the file cache texture fetch as its time limit, in seconds.
        /// </summary>
        private const float IMAGE_DOWNLOAD_TIMEOUT_SECONDS = 15f;

        [Inject]
        public PromotionalNavButtonView View { get; set; }

        [Inject]
        public GUIManager GuiManager { get; set; }

        [Inject]
        public TutorialManager TutorialManager { get; set; }

        [Inject]
        public TransitionManager TransitionManager { get; set; }

        [Inject]
        public Wheel Wheel { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public ISpecialOfferBundleDataManager SpecialOfferBundleDataManager { get; set; }

        /// <summary>
        /// Gates ShowView and HideView; it becomes true only as the last step of Setup, after the
        /// image is applied and any timer is started.
        /// </summary>
        private bool _isInitializedAndValid;
        /// <summary>
        /// Icon data kept from the login response once CheckDataValid accepts it; Clicked and
        /// OnSpecialOfferPurchased branch on its promotion type.
        /// </summary>
        private NavigationIconData _data;

        public override void OnRegister()
        {
            // Subscribing before the coroutine starts means show and hide events can arrive while
            // the image is still downloading; ShowView and HideView drop them through the flag
            // check.
            SubscribeToEvents();
            StartCoroutine(Setup());
        }

        private void ShowView()
        {
            if (!_isInitializedAndValid)
            {
                return;
            }

            View.Show();
        }

        private void HideView()
        {
            if (!_isInitializedAndValid)
            {
                return;
            }

            View.Hide();
        }

        private void Show()
        {
            // Any transition state other than Wheel blocks showing, so Show only displays the icon
            // while TransitioningState equals Wheel.
            var isInTransitionRequireHide = TransitionManager.TransitioningState != TransitionManager.TransitionState.Wheel;

            // All three gates must pass: the main menu tab is visible, no tutorial is running, and
            // the transition check above allows it.
            if (!global::MideRel.JellyServiceLocator.MainMenuInterface.IsTabVisible || TutorialManager.InTutorial || isInTransitionRequireHide)
                return;
            
            ShowView();
        }

        private IEnumerator Setup()
        {
            // The icon data is read from the stored login response once per registration.
            NavigationIconData data = ABVariableManager.GetPromotionalIconDataFromLoginResponse(LoginResponseContainer.LoginResponse);

            bool isDataValid = CheckDataValid(data);

            if (isDataValid)
            {
                _data = data;
            }
            else
            {
                _isInitializedAndValid = false;
                // Invalid data removes the view outright instead of hiding it; because the flag
                // stays false, later show requests are ignored as well.
                View.DestroySelf();
                yield break;
            }

            // Captured by the download callback below; it stays null if the callback never
            // supplies a texture.
            var currentTexture = (Texture2D) null;

            Debugger.Log("Started downloading promo icon", Debugger.LogLevelType.Log, null);
            // Yielding the Coroutine returned by CoroutineService suspends Setup until the file
            // cache's GetTexture routine ends. The callback's bool argument is ignored, and only
            // the texture matters.
            yield return
                CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_data.ContentImageURL,
                    (Texture2D t, bool b) =>
                    {
                        currentTexture = t;
                    }, IMAGE_DOWNLOAD_TIMEOUT_SECONDS));
            
            // A failed or empty download destroys the view, and _isInitializedAndValid remains
            // false.
            if (currentTexture == null)
            {
                Debugger.Log("NavigationIcon: Content download failed", Debugger.LogLevelType.Log, null);
                View.DestroySelf();
                yield break;
            }

            SetImage(currentTexture);

            // Special offers take their remaining time from the bundle data manager, overwriting
            // the server-supplied RemainingTimeInSec, and use a dedicated timer. Every other type
            // counts down from the value in the login data.
            if (_data.TimerEnabled)
            {
                if (_data.PromotionType == PromotionalIconType.SpecialOffer)
                {
                    _data.RemainingTimeInSec = SpecialOfferBundleDataManager.CalculateRemainingTimeSeconds();
                    View.InitializeSpecialOfferTimer(_data.RemainingTimeInSec);
                }
                else
                {
                    View.InitializeTimer(_data.RemainingTimeInSec);
                }
            }

            _isInitializedAndValid = true;
        }

        private void SetImage(Texture2D texture2D)
        {
            // Wraps the whole texture with its pivot at the centre; for example, a 128x64 texture
            // gives the rect (0,0,128,64).
            var sprite = Sprite.Create(
                texture2D, 
                new Rect(0, 0, texture2D.width, texture2D.height), 
                new Vector2(0.5f, 0.5f)
                );

            View.SetImage(sprite);
        }

        private bool CheckDataValid(NavigationIconData data)
        {
            // Rejects missing data, the Empty promotion type or a missing image URL; any one of
            // these makes Setup destroy the view.
            bool isInvalid = (data == null ||
                              data.PromotionType == PromotionalIconType.Empty ||
                              string.IsNullOrEmpty(data.ContentImageURL));

            if (isInvalid)
            {
                Debugger.Log("NavigationIcon: Destroyed Icon", Debugger.LogLevelType.Log, null);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// The fastSpin flag is ignored; the icon is disabled for any spin and re-enabled when
        /// Wheel reports that the spin has finished.
        /// </summary>
        private void OnWheelSpinStarted(bool fastSpin)
        {
            View.SetInteractable(false);
        }
        
        private void OnWheelSpinEnd(WheelSegmentEconomy economy)
        {
            View.SetInteractable(true);
        }

        private void Hide()
        {
            // Hide requests are ignored during a tutorial, in the same way that Show refuses to
            // show during one.
            if (TutorialManager.InTutorial)
            {
                return;
            }

            HideView();
        }

        private void OnSpecialOfferPurchased(IList<BundleItem> bundleItems, bool isOneTimeOffer)
        {
            // Only a one-time purchase turns the icon off, and only if this icon advertises a
            // special offer; other purchases leave it as it is.
            if (isOneTimeOffer && _data.PromotionType == PromotionalIconType.SpecialOffer)
                View.TurnOff();
        }

        private void OnSideMenuClosed(PirateKings.GUI.MainMenu.MainMenuStateType state)
        {
            // The icon returns after the side menu closes only when no transition is current and
            // none is running.
            bool isValidState = TransitionManager.CurrentState == TransitionManager.TransitionState.None &&
                !TransitionManager.IsTransitioning;

            if (isValidState)
            {
                ShowView();
            }
        }

        private void OnShowSideMenuTabEnd()
        {
            // Unlike OnSideMenuClosed, this checks only CurrentState and not IsTransitioning.
            if (TransitionManager.CurrentState == TransitionManager.TransitionState.None)
            {
                ShowView();
            }
        }
        
        private void OnMainMenuOpenStart(PirateKings.GUI.MainMenu.MainMenuStateType mainMenuState)
        {
            // Only opening the side menu hides the icon; other main menu states are ignored.
            if (mainMenuState == PirateKings.GUI.MainMenu.MainMenuStateType.SideMenuOpened)
            {
                HideView();
            }
        }
        
        private void OnTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState)
        {
            // Calls ShowView directly rather than Show, so the tab-visibility and transition
            // checks in Show are skipped when the tutorial ends.
            if (newState == TutorialManager.TutorialState.Ended)
            {
                ShowView();
            }
        }

        private void Clicked()
        {
            switch (_data.PromotionType)
            {
                case PromotionalIconType.Image:
                    // Image promotions react only when the icon type is PromoPopup, re-sending the
                    // login response's promotional data with the nav button as trigger; other
                    // image icons do nothing on click.
                    if (_data.Type == NavigationIconType.PromoPopup)
                    {
                        GuiManager.SendPromoDataReceivedSignal(LoginResponseContainer.LoginResponse.PromotionalData,
                            PromoPopupTriggerType.NavButton);
                    }
                    break;
                case PromotionalIconType.CashStore:
                    GuiManager.ShowCashPremiumStore(PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString());
                    break;
                case PromotionalIconType.SpinStore:
                    GuiManager.ShowSpinPremiumStore(PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString());
                    break;
                // Special offers open the same cash store as CashStore.
                case PromotionalIconType.SpecialOffer:
                    GuiManager.ShowCashPremiumStore(PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString());    
                    break;
                // Any promotion type not listed above logs an error and does nothing else.
                default:
                    Debugger.Log("Navigation icon clicked, but no navigation type was defined for it",
                        Debugger.LogLevelType.Error);
                    break;
            }
        }

        private void HandleForthShieldTabOpenStateChanged(bool isOpen)
        {
            // Opening goes through Hide and closing through Show, so the tutorial and transition
            // checks of those methods apply.
            if (isOpen)
                Hide();
            else
                Show();
        }

        #region EventSubscriptions

        /// <summary>
        /// Every Subscribe helper removes its handler before adding it. Removing a handler that is
        /// not attached does nothing in C#, so a repeated registration leaves one subscription
        /// rather than two.
        /// </summary>
        private void SubscribeToEvents()
        {
            SubscribeToHideRequest();
            SubscribeToShowRequest();
            SubscribeToButtonClicked();

            // The top-right menu events reuse Show and Hide, so they get the same gating as the
            // explicit promo show and hide requests.
            SubscribeToTopBarEvents();

            SubscribeToShowSideMenuTabEnd();

            SubscribeToWheelEvents();

            SubscribeToMenuDragEnd();

            SubscribeToForthShieldTabOpenStateChanged();

            SubscirbeToSideMenuOpenStart();

            SubscribeToSpecialOfferPurchased();

            SubscribeToTutorialStateChanged();
        }

        private void SubscribeToTutorialStateChanged()
        {
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
        }
        
        private void SubscribeToWheelEvents()
        {
            Wheel.OnSpinStarterd -= OnWheelSpinStarted;
            Wheel.OnSpinStarterd += OnWheelSpinStarted;
            
            Wheel.OnFinishSpin -= OnWheelSpinEnd;
            Wheel.OnFinishSpin += OnWheelSpinEnd;
        }

        private void SubscribeToHideRequest()
        {
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonHideRequest -= Hide;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonHideRequest += Hide;
        }

        private void SubscribeToShowRequest()
        {
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest -= Show;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest += Show;
        }

        private void SubscribeToShowSideMenuTabEnd()
        {
            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd -= OnShowSideMenuTabEnd;
            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd += OnShowSideMenuTabEnd;
        }

        private void SubscribeToButtonClicked()
        {
            View.ButtonClicked -= Clicked;
            View.ButtonClicked += Clicked;
        }

        private void SubscribeToTopBarEvents()
        {
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu -= Show;
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu += Show;

            JellyServiceLocator.GameplayEventBus.HideTopRightMenu -= Hide;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu += Hide;
        }

        private void SubscribeToForthShieldTabOpenStateChanged()
        {
            JellyServiceLocator.GameplayEventBus.ForthShieldTabOpenStateChanged -= HandleForthShieldTabOpenStateChanged;
            JellyServiceLocator.GameplayEventBus.ForthShieldTabOpenStateChanged += HandleForthShieldTabOpenStateChanged;
        }

        private void SubscribeToMenuDragEnd()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuClosed -= OnSideMenuClosed;
            JellyServiceLocator.MainMenuInterface.SideMenuClosed += OnSideMenuClosed;
        }

        private void SubscirbeToSideMenuOpenStart()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuOpenStart -= OnMainMenuOpenStart;
            JellyServiceLocator.MainMenuInterface.SideMenuOpenStart += OnMainMenuOpenStart;
        }

        private void SubscribeToSpecialOfferPurchased()
        {
            JellyServiceLocator.GameplayEventBus.SpecialOfferPurchased -= OnSpecialOfferPurchased;
            JellyServiceLocator.GameplayEventBus.SpecialOfferPurchased += OnSpecialOfferPurchased;
        }

        /// <summary>
        /// Detaches the handlers attached in SubscribeToEvents, so the bus, main menu, view and
        /// wheel delegates stop pointing at this mediator.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            JellyServiceLocator.GameplayEventBus.ForthShieldTabOpenStateChanged -= HandleForthShieldTabOpenStateChanged;
            JellyServiceLocator.GameplayEventBus.SpecialOfferPurchased -= OnSpecialOfferPurchased;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonHideRequest -= Hide;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu -= Hide;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest -= Show;
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu -= Show;
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;

            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd -= Show;
            JellyServiceLocator.MainMenuInterface.SideMenuClosed -= OnSideMenuClosed;
            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd -= OnShowSideMenuTabEnd;
            JellyServiceLocator.MainMenuInterface.SideMenuOpenStart -= OnMainMenuOpenStart;
            
            View.ButtonClicked -= Clicked;

            Wheel.OnSpinStarterd -= OnWheelSpinStarted;
            Wheel.OnFinishSpin -= OnWheelSpinEnd;
        }

        #endregion
        
        /// <summary>
        /// Without this, the long-lived event sources would keep delegates referencing this
        /// mediator and calling into its view after removal.
        /// </summary>
        public override void OnRemove()
        {
            UnsubscribeFromEvents();
        }
    }
}
