/*
 * Second-page view for picking a pirate avatar: it shows the player's name, cash and stars, and
 * leaves avatar listing and selection to an inventory displayer. Initialize must run before the
 * page is used, and SelectedAvatarId is read straight from the displayer.
 */
using TMPro;
using PirateKings.Game.MyPirateAvatar.VisualBehaviours;
using UnityEngine;
using MideRel;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuMyPirateAvatarsPage : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _playerNameText;
        [SerializeField]
        private TextMeshProUGUI _cashText;
        [SerializeField]
        private TextMeshProUGUI _starText;


        [SerializeField]
        private PirateAvatarInventoryDisplayer _pirateAvatarsInventoryDisplayer;
        
        [SerializeField]
        private MoreAvatarsBanner _moreAvatarsBanner;
        [SerializeField]
        private ScrollRect _avatarsScrollRect;

        public string SelectedAvatarId => _pirateAvatarsInventoryDisplayer.SelectedAvatarId;

        public void Initialize()
        {            
            _pirateAvatarsInventoryDisplayer.Initialize();
            // The displayer is initialized before selecting by id, so the avatar the player
            // currently uses starts out selected.
            _pirateAvatarsInventoryDisplayer.SetSelectedAvatarById(JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id);
            _moreAvatarsBanner.Initialize();
        }

        public void LoadIncorrectlyLoadedIcons()
        {
            _pirateAvatarsInventoryDisplayer.LoadIncorrectlyLoadedIcons();
        }

        public void SetPlayerName(string playerName)
        {
            _playerNameText.text = playerName;
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            _starText.text = starsAmount.ToString("N0");
        }

        public void UpdatePlayerCash(int cashAmount)
        {
            _cashText.text = cashAmount.ToString("N0");
        }

        public void ResetScroll()
        {
            // In a ScrollRect, a vertical normalized position of 1 is the top of the content, so
            // the list opens at its first row.
            _avatarsScrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
