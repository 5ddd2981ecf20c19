/*
 * Places and shows the row of feature indicator icons on the wheel screen. Nothing happens until
 * the tutorial reaches Playing or a later state. From then on it records the view's starting x,
 * subscribes to wheel, side menu and transition events, builds the icons once from login feature
 * flags, and shows or hides the view by the current transition state. The view is shown on
 * reaching the Wheel state and hidden on leaving it or when the side menu opens. It turns
 * non-interactive while the wheel spins and slides toward x 200 as the side menu slides open.
 * OnRemove drops every subscription.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using PirateKings.Framework.Views.Indicators;
using PirateKings.GUI.MainMenu;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators.Indicators
{
    public class GameIndicatorsMediator : Mediator
    {
        /// <summary>
        /// Anchored x reached at slide value 1; at 0 the view sits at the recorded starting x.
        /// </summary>
        private const float NAV_ICON_SCROLL_LEFT_ANCHORED_X_POSITION = 200f;
        /// <summary>
        /// Captured on each Playing-or-later tutorial change and read through InitialViewXPosition
        /// as the lerp start.
        /// </summary>
        private float _viewInitialXPosition;
        /// <summary>
        /// True once the side menu tab has finished showing and false once it starts hiding;
        /// OnTransitionEnd ORs it with IsTabVisible.
        /// </summary>
        private bool _mainMenuTabIsBeingOpen;
        /// <summary>
        /// Guards CreateIndicators so the icons are instantiated only once per mediator.
        /// </summary>
        private bool _indicatorsCreated;

        private float InitialViewXPosition
        {
            get
            {
                return _viewInitialXPosition;
            }
        }

        [Inject]
        public GameIndicatorsView View { get; set; }

        [Inject]
        public TransitionManager TransitionManager { get; set; }
        
        public override void OnRegister()
        {
            base.OnRegister();

            SubscribeToTutorialEvents();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            
            // Teardown covers all three subscription groups; the wheel one checks the singleton
            // for null first.
            UnsubscribeFromTutorialEvents();
            UnsubscribeFromShowHideTriggers();
            UnsubscribeFromWheelEvents();
        }

        private void SubscribeToTutorialEvents()
        {
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
        }

        private void UnsubscribeFromTutorialEvents()
        {
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
        }

        private void OnTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState)
        {
            // Relies on enum order: every state declared at or after Playing counts as playing.
            bool shouldShowIndicators = newState >= TutorialManager.TutorialState.Playing;

            if (!shouldShowIndicators)
            {
                return;
            }
            
            // The view's current x becomes the start of the slide lerp and the position
            // OnMainMenuClosed returns to.
            _viewInitialXPosition = View.AnchoredPosition.x;
            
            // Each Playing-or-later change repeats all of this; the remove-then-add pattern avoids
            // double handlers, and CreateIndicators only builds the icons the first time.
            SubscribeToWheelEvents();
            SubscribeToShowHideTriggers();
            CreateIndicators();
            SetInitialState();
        }

        private void SubscribeToWheelEvents()
        {
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnWheelSpinStarted;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd += OnWheelSpinStarted;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnWheelSpinEnded;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnWheelSpinEnded;
        }

        private void UnsubscribeFromWheelEvents()
        {
            // The null check lets removal run even after the wheel singleton is gone.
            if (JellySingletonHolder<IWheel, Wheel>.Instance != null)
            {
                JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnWheelSpinStarted;
                JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnWheelSpinEnded;
            }
        }

        private void OnWheelSpinStarted(bool isFastSpin)
        {
            View.SetInteractable(false);
        }

        private void OnWheelSpinEnded(WheelSegmentEconomy economy)
        {
            // After a spin, interaction comes back only in the Wheel state with no transition
            // running; otherwise it stays off.
            bool isWheelState = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel;
            bool isTransitioning = TransitionManager.IsTransitioning;
            bool shouldEnable = isWheelState && !isTransitioning;

            View.SetInteractable(shouldEnable);
        }

        private void SubscribeToShowHideTriggers()
        {
            SubscribeOnMainMenuEvents();
            SubscribeOnTransitionManagerEvents();
        }

        private void UnsubscribeFromShowHideTriggers()
        {
            UnsubscribeFromMainMenuEvetns();
            UnsubscribeFromTransitionManagerEvents();
        }
        
        private void SubscribeOnMainMenuEvents()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged -= OnSideMenuSlideValueChanged;
            JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged += OnSideMenuSlideValueChanged;
            
            JellyServiceLocator.MainMenuInterface.SideMenuOpenStart -= OnMainMenuOpenStart;
            JellyServiceLocator.MainMenuInterface.SideMenuOpenStart += OnMainMenuOpenStart;
            
            JellyServiceLocator.MainMenuInterface.HideSideMenuTabStart -= OnHideSideMenuTabStart;
            JellyServiceLocator.MainMenuInterface.HideSideMenuTabStart += OnHideSideMenuTabStart;

            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd -= OnShowSideMenuTabEnd;
            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd += OnShowSideMenuTabEnd;

            JellyServiceLocator.MainMenuInterface.SideMenuClosed -= OnMainMenuClosed;
            JellyServiceLocator.MainMenuInterface.SideMenuClosed += OnMainMenuClosed;

            JellyServiceLocator.MainMenuInterface.HideSideMenuTabEnd -= OnSideMenuTabHidden;
            JellyServiceLocator.MainMenuInterface.HideSideMenuTabEnd += OnSideMenuTabHidden;
        }

        private void UnsubscribeFromMainMenuEvetns()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged -= OnSideMenuSlideValueChanged;
            JellyServiceLocator.MainMenuInterface.SideMenuOpenStart -= OnMainMenuOpenStart;
            JellyServiceLocator.MainMenuInterface.HideSideMenuTabStart -= OnHideSideMenuTabStart;
            JellyServiceLocator.MainMenuInterface.ShowSideMenuTabEnd -= OnShowSideMenuTabEnd;
            JellyServiceLocator.MainMenuInterface.SideMenuClosed -= OnMainMenuClosed;
            JellyServiceLocator.MainMenuInterface.HideSideMenuTabEnd -= OnSideMenuTabHidden;
        }

        private void OnSideMenuSlideValueChanged(float normalizedSlideValue)
        {
            var currentPos = View.AnchoredPosition;
            // Mathf.Lerp clamps the slide value to 0..1; e.g. starting x 40 and slide 0.5 give 40
            // + (200 − 40) × 0.5 = 120.
            float x = Mathf.Lerp(InitialViewXPosition, NAV_ICON_SCROLL_LEFT_ANCHORED_X_POSITION, normalizedSlideValue);
            currentPos.x = x;
            
            View.SetAnchoredPosition(currentPos);
        }

        private void OnMainMenuOpenStart(MainMenuStateType mainMenuState)
        {
            // Only opening to the full side menu hides the icons; other menu states leave them as
            // they are.
            bool isSideMenu = mainMenuState == MainMenuStateType.SideMenuOpened;

            if (isSideMenu)
            {
                View.Hide();
            }
        }

        private void OnHideSideMenuTabStart()
        {
            _mainMenuTabIsBeingOpen = false;
            
            View.Hide();
        }
        
        private void OnShowSideMenuTabEnd()
        {
            // Recorded before the wheel check, so OnTransitionEnd can use it even when the view
            // was not shown here.
            _mainMenuTabIsBeingOpen = true;

            bool isInWheelMode = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel;

            // Unlike OnMainMenuClosed, this check ignores whether a transition is running.
            if (isInWheelMode)
            {
                View.Show();
            }
        }

        private void OnMainMenuClosed(MainMenuStateType state)
        {
            // A zero slide value snaps the view back to its starting x before visibility is
            // decided.
            OnSideMenuSlideValueChanged(0f);
            
            bool shouldShow = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel && !TransitionManager.IsTransitioning;

            if (shouldShow)
            {
                View.Show();
            }
        }

        private void OnSideMenuTabHidden()
        {
            View.Hide();
        }

        private void SubscribeOnTransitionManagerEvents()
        {
            TransitionManager.OnTransitionStart -= OnTransitionStart;
            TransitionManager.OnTransitionStart += OnTransitionStart;
            
            TransitionManager.OnTransitionEnd -= OnTransitionEnd;
            TransitionManager.OnTransitionEnd += OnTransitionEnd;
        }

        private void UnsubscribeFromTransitionManagerEvents()
        {
            TransitionManager.OnTransitionStart -= OnTransitionStart;
            TransitionManager.OnTransitionEnd -= OnTransitionEnd;
        }

        private void OnTransitionStart(TransitionManager.TransitionState from, TransitionManager.TransitionState to, float animationLength)
        {
            bool exitingFromWheelState = from == TransitionManager.TransitionState.Wheel;
            
            // Leaving the Wheel state hides the view; showing again waits for OnTransitionEnd.
            if (exitingFromWheelState)
            {
                View.Hide();
            }
        }

        private void OnTransitionEnd(TransitionManager.TransitionState endState)
        {
            // E.g. ending in Wheel right after the tab finished showing counts as visible through
            // the flag even if IsTabVisible is false.
            bool isTabVisible = JellyServiceLocator.MainMenuInterface.IsTabVisible || _mainMenuTabIsBeingOpen;
            bool isInWheelMode = endState == TransitionManager.TransitionState.Wheel;

            if (isInWheelMode && isTabVisible)
            {
                View.Show();
            }
        }

        private void SetInitialState()
        {
            // The starting visibility depends only on the current state, not on tab visibility or
            // a running transition.
            bool shouldShowViewOnStart = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel;

            if (shouldShowViewOnStart)
            {
                View.Show();
            }
            else
            {
                View.Hide();
            }
        }

        private void CreateIndicators()
        {
            if (_indicatorsCreated)
            {
                return;
            }
            _indicatorsCreated = true;

            // Feature flags come from the cached login response; each decides whether its
            // placeholder gets an icon.
            bool powerupsEnabled = LoginResponseContainer.LoginResponse.Variables.powerups_enabled;
            bool giftingEnabled = LoginResponseContainer.LoginResponse.Variables.gifting_enabled;
            bool friendsConnector = LoginResponseContainer.LoginResponse.Variables.friends_connector;
            
            // Fixed mapping: first placeholder powerups, second gifting, third friends connector;
            // a disabled feature deactivates its placeholder instead.
            CreateIndicatorsInternal(powerupsEnabled, 		            View.FirstIconPlaceholder, View.PowerupsIndicatorPrefab);
            CreateIndicatorsInternal(giftingEnabled, 		            View.SecondPlaceholder, View.GiftingIndicatorPrefab);
            CreateIndicatorsInternal(friendsConnector, 		            View.ThirdPlaceholder, View.FriendsConnectorIndicatorPrefab);

            TraceLogGiftingIndicator(giftingEnabled);
        }

        private void CreateIndicatorsInternal(bool featureFlag, Transform placeholder, GameObject prefab)
        {
            if (featureFlag)
            {
                CreateIndicator(placeholder, prefab);
            }
            else
            {
                placeholder.gameObject.SetActive(false);
            }
        }

        private static void TraceLogGiftingIndicator(bool giftsEnabled)
        {
            string message = $"The Gifting nav button visible on login: {giftsEnabled}";
            JellyServiceLocator.TraceLogManager.WriteEntry(message);
        }

        private void CreateIndicator(Transform parent, GameObject indicatorPrefab)
        {
            // The icon is created without a parent, then attached with worldPositionStays false so
            // it keeps its local layout values under the placeholder, and its local scale is set
            // explicitly.
            GameObject indicator = Object.Instantiate(indicatorPrefab);

            RectTransform indicatorRectTransform = indicator.GetComponent<RectTransform>();
            indicatorRectTransform.SetParent(parent, false);
            indicatorRectTransform.localScale = Vector2.one;
        }
    }
}
