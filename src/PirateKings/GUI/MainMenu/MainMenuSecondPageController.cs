/*
 * Holds the two pages that can fill the side menu's second panel, turns one on at a time and
 * records which one is shown in CurrentPageType. Start initializes the avatars page and then hides
 * both, so the avatars page is ready before anyone opens it. Each switch method turns one page on
 * and the other off, and ClosePage hides both and sets the type to Closed. Player name, stars and
 * cash go only to the avatars page.
 */
using MideRel.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuSecondPageController : MonoBehaviour
    {
        [SerializeField]
        private MainMenuMyPirateAvatarsPage _myPirateAvatarsPage;
        [SerializeField]
        private MainMenuSettingsPage _settingsPage;

        public string SelectedAvatarId => _myPirateAvatarsPage.SelectedAvatarId;
        public MainMenuSecondPageType CurrentPageType { get; private set; }

        public void Start()
        {
            _myPirateAvatarsPage.Initialize();
            
            TurnOffPages();
        }

        private void TurnOffPages()
        {
            _settingsPage.gameObject.SetActive(false);
            _myPirateAvatarsPage.gameObject.SetActive(false);
        }

        public void SwitchToMyPirateAvatarsView()
        {
            // The page is activated first, then its icons are reloaded and its scroll reset, so
            // each opening starts at the top of the list.
            _myPirateAvatarsPage.gameObject.SetActive(true);
            _myPirateAvatarsPage.LoadIncorrectlyLoadedIcons();
            _myPirateAvatarsPage.ResetScroll();
            _settingsPage.gameObject.SetActive(false);
            CurrentPageType = MainMenuSecondPageType.MyPirateAvatars;
        }

        public void SwitchToSettingsView()
        {
            _myPirateAvatarsPage.gameObject.SetActive(false);
            _settingsPage.gameObject.SetActive(true);
            CurrentPageType = MainMenuSecondPageType.Settings;
        }

        public void ClosePage()
        {
            _myPirateAvatarsPage.gameObject.SetActive(false);
            _settingsPage.gameObject.SetActive(false);
            CurrentPageType = MainMenuSecondPageType.Closed;
        }

        public void SetPlayerName(string playerName)
        {
            _myPirateAvatarsPage.SetPlayerName(playerName);
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            _myPirateAvatarsPage.UpdateStarsAmount(starsAmount);
        }

        public void UpdatePlayerCash(int cashAmount)
        {
            _myPirateAvatarsPage.UpdatePlayerCash(cashAmount);
        }
    }
}
