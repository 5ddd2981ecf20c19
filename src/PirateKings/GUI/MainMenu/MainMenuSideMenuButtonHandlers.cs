/*
 * Handles the main menu side-menu buttons and the Android back key. Navigation buttons close the
 * side menu through CloseSideMenu and run their destination in a callback that MainMenuController
 * invokes once closing ends. The settings and My Pirates buttons open a second page instead.
 * OnEscape is added to AndroidInput.OnCloseMenu when the menu opens and removed when it closes or
 * this object is destroyed, so the back key is handled here only while the menu is open.
 * Destinations start TransitionManager and GUI coroutines on this MonoBehaviour.
 */
namespace PirateKings.GUI.MainMenu
{
    using System;
    using global::MideRel;
    using PirateKings.Assets.Scripts.GUI.TopWoodBar;
    using PirateKings.Framework.DataTypes;
    using PirateKings.Framework.Signals.ShareGame;
    using PirateKings.Managers.Analytics;
    using UnityEngine;

    public class MainMenuSideMenuButtonHandlers : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The {0} placeholder takes one of the two click-source strings below.
        /// </summary>
        private const string TRACELOG_MY_PIRATE_MENU_OPENED = "My Pirate Menu opened from {0}";
        private const string TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BUTTON = "button";
        private const string TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BANNER = "banner";

        [SerializeField]
        private MainMenuController _mainMenuController;

        private AndroidInputManager AndroidInput
        {
            get
            {
                return JellyServiceLocator.AndroidInput;
            }
        }

        /// <summary>
        /// Returns true when the back press was consumed. It closes the open side menu or steps
        /// back from a second page, and returns false when the menu is closed so other back
        /// handling can proceed.
        /// </summary>
        private bool OnEscape()
        {
            var result = true;

            switch (_mainMenuController.CurrentState)
            {
                case MainMenuStateType.SideMenuOpened:
                    OnSlideRightSideMenuClick();
                    break;

                case MainMenuStateType.MyPirateAvatarsOpened:
                case MainMenuStateType.SettingsOpened:
                    _mainMenuController.ReturnToSideMenuFromSecondPage();
                    break;

                case MainMenuStateType.Closed:
                default:
                    result = false;
                    break;
            }

            return result;
        }

        public void OnSlideRightSideMenuClick()
        {
            JellySingletonHolder<AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);

            // Opening and closing are toggled together with the back-key subscription, so OnEscape
            // is attached once per open and detached on close rather than stacking.
            if (_mainMenuController.IsMenuOpened)
            {
                _mainMenuController.CloseSideMenu();
                AndroidInput.OnCloseMenu -= OnEscape;
            }
            else
            {
                _mainMenuController.OpenSideMenu();
                AndroidInput.OnCloseMenu += OnEscape;
            }
        }

        public void OnPlayButtonClick()
        {
            // The transition to the wheel runs only after the close animation has finished,
            // because it is started from the callback.
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                    TransitionManager.TransitionState.Wheel));
            });
        }

        public void OnIslandViewButtonClick()
        {
            Action closeEndCallback = () =>
            {
                StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                    TransitionManager.TransitionState.MyIslandView));
            };

            // onTransition keeps its default of false here, unlike most destinations, and the
            // value is passed unchanged to MainMenuController.CloseSideMenu.
            CloseSideMenu(closeEndCallback: closeEndCallback);
        }

        public void OnMyIslandsButtonClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                OpenIslandsMap();
            });
        }

        public void OnShopButtonClick()
        {
            // The shop lives in the island view, so when the player is already there the close is
            // not flagged as a transition.
            bool inIslandView =
                JellySingletonHolder<TransitionManager>.Instance.CurrentState ==
                    TransitionManager.TransitionState.MyIslandView;

            CloseSideMenu(onTransition: !inIslandView, closeEndCallback: () =>
            {
                OpenIslandShop();
            });
        }

        public void OnNewsButtonClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                OpenNews();
            });
        }

        public void OnLeaderboardsButtonClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                OpenLeaderboards();
            });
        }

        public void OnBuyCashSpinsButtonClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                StartCoroutine(JellySingletonHolder<GUIManager>.Instance.ShowPremiumStore(
                    InAppType.Spins, AnalyticsManager.ExtraData.Menu,
                    PremiumStoreAnalytics.OpenStoreButton.MenuButton.ToString()));
            });
        }

        public void OnDailyBonusButtonClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                    TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.MenuButton));
            });
        }

        public void OnInviteFriendsButtonClick()
        {
            Action closeEndCallback = () =>
            {
                ShowInvitePopup();
            };

            CloseSideMenu(closeEndCallback: closeEndCallback);
        }

        public void OnSettingsButtonClick()
        {
            // The side menu stays open. OnEscape remains subscribed and returns from the settings
            // page to the side menu.
            _mainMenuController.OpenSettingsMenu();
        }

        public void OnMyPiratesButtonClick()
        {
            // The source word is logged first, so the trace shows whether the button or the banner
            // opened the menu.
            TraceLogOpenMyPirateMenu(TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BUTTON);
            _mainMenuController.OpenMyPiratesMenu();
        }

        public void OnMyPiratesBannerClick()
        {
            TraceLogOpenMyPirateMenu(TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BANNER);
            _mainMenuController.OpenMyPiratesMenu();
        }

        public void OnSpinPremiumStoreClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                JellySingletonHolder<GUIManager>.Instance.ShowSpinPremiumStore("MenuSpins");
            });
        }

        public void OnCashPremiumStoreClick()
        {
            CloseSideMenu(onTransition: true, closeEndCallback: () =>
            {
                JellySingletonHolder<GUIManager>.Instance.ShowCashPremiumStore("MenuCash");
            });
        }

        public void OnShareGameClick()
        {
            // The signal instance comes from the service locator; its event field is set before
            // Dispatch so listeners receive the main-menu source.
            ShareGameSignal signal = JellyServiceLocator.GetSignal<ShareGameSignal>();
            signal.ShareGameEvent = ShareGameEvent.MainMenuClick;
            signal.Dispatch();
        }

        private void OpenIslandsMap()
        {
            // The locked-islands notification is marked seen only when the collector is enabled,
            // locked and not yet marked, so the flag is written at most once.
            if ((JellySingletonHolder<IslandCashCollector>.Instance.IsEnabled &&
                JellySingletonHolder<IslandCashCollector>.Instance.IsLocked) &&
                !SaveManager.SawLockedIslandsNotification)
            {
                SaveManager.SawLockedIslandsNotification = true;
            }

            // The wheel transition and the map popup run as two separate coroutines started in the
            // same frame, so the popup does not wait for the transition to finish.
            StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                TransitionManager.TransitionState.Wheel));

            StartCoroutine(JellySingletonHolder<GUIManager>.Instance.IslandMapPopup.Show(fromIslandView: false));
        }

        private void OpenIslandShop()
        {
            // Once the last island is finished, the view is only switched. Otherwise the shop
            // drawer's SlideOpen is passed as the transition callback so the drawer opens when the
            // island view is reached.
            if (JellySingletonHolder<IslandManager>.Instance.DidFinishMaxIsland)
            {
                StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                    TransitionManager.TransitionState.MyIslandView));
            }
            else
            {
                StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                    TransitionManager.TransitionState.MyIslandView,
                    Callback: JellySingletonHolder<IslandShop>.Instance.DraggbleUI.SlideOpen));
            }
        }

        private void OpenNews()
        {
            StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                TransitionManager.TransitionState.Wheel));
            StartCoroutine(JellySingletonHolder<NewsMenu>.Instance.Show());
        }

        private void OpenLeaderboards()
        {
            StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(
                TransitionManager.TransitionState.Wheel));
            JellyServiceLocator.GameplayContext.GetInstance<ITopWoodBar>().Show(TopWoodBarContentType.Leaderboard);
        }

        private void CloseSideMenu(bool onTransition = false, Action closeEndCallback = null)
        {
            // When the menu is not open nothing happens, so closeEndCallback is never invoked and
            // the button's destination is not reached.
            if (_mainMenuController.IsMenuOpened)
            {
                _mainMenuController.CloseSideMenu(onTransition, closeEndCallback);
                // The back handler is detached as the menu starts closing, so a back press during
                // the close is not routed to OnEscape.
                AndroidInput.OnCloseMenu -= OnEscape;
            }
        }

        private void ShowInvitePopup()
        {
            JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(InviteMatiesSource.Menu);
        }

        private void OnDestroy()
        {
            // Removing a delegate that is not subscribed has no effect, so this is correct whether
            // the menu is open or not.
            AndroidInput.OnCloseMenu -= OnEscape;
        }

        private void TraceLogOpenMyPirateMenu(string clickSource)
        {
            // A banner click, for example, logs "My Pirate Menu opened from banner" under the
            // "Main" category.
            string log = string.Format(TRACELOG_MY_PIRATE_MENU_OPENED, clickSource);
            JellyServiceLocator.TraceLogManager.WriteEntry(log, "Main");
        }
    }
}
