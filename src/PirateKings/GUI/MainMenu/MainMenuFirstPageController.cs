/*
 * Shows the player's name, cash, stars and spins on the side menu's first page; the main menu
 * controller pushes each value into it.
 */
using MideRel.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuFirstPageController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _playerNameText;
        [SerializeField]
        private TextMeshProUGUI _cashText;
        [SerializeField]
        private TextMeshProUGUI _starText;
        [SerializeField]
        private TextMeshProUGUI _spinsText;
        [SerializeField]
        private MainMenuSideMenuButtonHandlers _buttonsHandler;
        [SerializeField]
        private MainMenuSideMenuNotificationsHandler _notificationsHandler;
        
        public void SetPlayerName(string playerName)
        {
            _playerNameText.text = playerName;
        }

        public void UpdateSpinsAmount(int spinsAmount)
        {
            // "N0" adds group separators and drops decimals using the current culture, so 1234567
            // becomes "1,234,567" in an English culture.
            _spinsText.text = spinsAmount.ToString("N0");
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            _starText.text = starsAmount.ToString("N0");
        }

        public void UpdatePlayerCash(int cashAmount)
        {
            _cashText.text = cashAmount.ToString("N0");
        }
    }
}
