/*
 * Sets up the main menu settings page when it starts. The language container is hidden if the
 * language feature is off, the Facebook title is written, and the connected or the disconnected
 * Facebook container is activated. The disconnected view shows the connect bonus read from the
 * login response's A/B variables. A localization-event subscription, added in Awake and removed in
 * OnDestroy, re-renders the bonus text whenever the language changes. The public handlers forward
 * button clicks to the main menu controller, link, achievement, popup, game-center, language and
 * Facebook services.
 */
namespace PirateKings.GUI.MainMenu
{
    using I2.Loc;
    using global::MideRel;
    using PirateKings.Framework.DataTypes;
    using PirateKings.Framework.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class MainMenuSettingsPage : MonoBehaviour
    {
        [SerializeField]
        private MainMenuController _mainMenuController;

        [SerializeField]
        private GameObject _fbConnectedContainer;

        [SerializeField]
        private GameObject _likeButton;

        [SerializeField]
        private GameObject _disconnectButton;

        [SerializeField]
        private GameObject _fbDisconnectedContainer;

        [SerializeField]
        private GameObject _connectedLabel;

        [SerializeField]
        private Text _fbConnectWinAmount;

        [SerializeField]
        private Text _facebookTitle;

        [SerializeField]
        private Text _likeText;

        [SerializeField]
        private Text _pirateBottleLabel;

        [SerializeField]
        private GameObject _googlePlayService;

        [SerializeField]
        private GameObject _gameCenterService;

        [SerializeField]
        private RectTransform _bottomButtons;

        [SerializeField]
        private GameObject _languageContainer;

        [SerializeField]
        private GameObject _notificationsContainer;

        [SerializeField]
        private GameObject _autoSpinContainer;

        private void Awake()
        {
            // Subscribing in Awake, before Start builds the view, means a localization change at
            // any later point is caught.
            SubscribeToEvents();
        }

        private void Start()
        {
            SetElementsVisibillity();
            // The Google Play service object is activated unconditionally, after the other
            // elements are set up.
            _googlePlayService.SetActive(true);
        }

        private void SubscribeToEvents()
        {
            // OnDestroy removes this handler.
            LocalizationManager.OnLocalizeEvent += OnLocalizeEvent;
        }

        private void OnDestroy()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalizeEvent;
        }

        private void OnLocalizeEvent()
        {
            // LoginResponse and its Variables are dereferenced without a check, so a login
            // response must exist before a localize event fires.
            ClientABVariables clientAbVariables = LoginResponseContainer.LoginResponse.Variables;
            // The null check keeps a language change from throwing when the win-amount text is not
            // assigned.
            if (_fbConnectWinAmount != null)
            {
                // "N0" formats the bonus with current-culture group separators and no decimals, so
                // a bonus of 25000 becomes 25,000 in an en-US culture before it is inserted into
                // the localized format string.
                _fbConnectWinAmount.text = string.Format(PirateKingStrings.Settings.ConnectFBTextFormat,
                    clientAbVariables.fb_connect_spin_bonus.ToString("N0"));
            }
        }

        private void SetElementsVisibillity()
        {
            SetLocalizationButtonVisibillity();
            SetupWebElements();

            // The login state is read only once, at Start, so a later login or logout does not
            // switch the view from here.
            if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                SetToFacebookConnectedView();
            }
            else
            {
                SetToFacebookDisconnectedView();
            }
        }

        private void SetupWebElements()
        {
            // The title is a fixed literal and is not passed through the localization system.
            _facebookTitle.text = "Facebook";
        }

        private void SetLocalizationButtonVisibillity()
        {
            if (!JellyServiceLocator.LanguageManager.IsLanguageFeatureOn)
            {
                DisableLanguageElement();
            }
        }

        private void DisableLanguageElement()
        {
            _languageContainer.SetActive(false);
        }

        private void SetToFacebookConnectedView()
        {
            // This only activates a container. Neither view deactivates the other, so their
            // initial scene states decide what else shows.
            _fbConnectedContainer.SetActive(true);
        }

        private void SetToFacebookDisconnectedView()
        {
            _fbDisconnectedContainer.SetActive(true);
            ClientABVariables clientAbVariables = LoginResponseContainer.LoginResponse.Variables;
            // The same bonus value fills the bottle label as a bare number and the connect text
            // through the localized format. Unlike OnLocalizeEvent, this path has no null guard on
            // _fbConnectWinAmount.
            _pirateBottleLabel.text = (clientAbVariables.fb_connect_spin_bonus).ToString("N0");
            _fbConnectWinAmount.text = string.Format(PirateKingStrings.Settings.ConnectFBTextFormat,
                clientAbVariables.fb_connect_spin_bonus.ToString("N0"));
        }

        public void OnSettingsPageBackButtonClick()
        {
            _mainMenuController.ReturnToSideMenuFromSecondPage();
        }

        public void OnSupportButtonClick()
        {
            ExternalLinkManager.OpenMainSupportPage();
        }

        public void OnCreditsButtonClick()
        {
            AchievementManager.OnWatchCredits();

            IPopupManager popupManager = global::MideRel.JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
            popupManager.ShowPopup(PopupNamesType.Credits);
        }

        public void OnHelpButtonClick()
        {
            ExternalLinkManager.OpenFAQPage();
        }

        public void OnGameServicesClick()
        {
            // An authenticated user goes straight to the achievements page, and that entry is
            // logged to analytics.
            if (GameCenterManager.IsUserAuthenticated)
            {
                GameCenterManager.OpenAchievementsPage();

                AnalyticsManager.EnterGameCenter();
            }
            else
            {
                // The flag is set before Initialize, so it is already true while the login that
                // Initialize starts is in progress.
                GameCenterManager.DidInitiateGooglePlayLogin = true;
                GameCenterManager.Initialize();
            }
        }

        public void OnSwitchLanguageClick()
        {
            global::MideRel.JellyServiceLocator.LanguageManager.SetNextLanguage();
        }

        public void ConnectToFacebook()
        {
            // The settings source tag is passed along so the connect request is attributed to this
            // page.
            JellySingletonHolder<GameManager>.Instance.ConnectToFacebook(AnalyticsManager.ExtraData.SettingsFbConnect);
        }

        public void OnFacebookLike()
        {
            ExternalLinkManager.OpenFanPage();
        }
    }
}
