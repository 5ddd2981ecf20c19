/*
 * Runs the wood bar at the top of the screen. ShowTopBar builds or reuses the requested panel,
 * parents it under the content container, fills the bar's icon and two toggles from it, then plays
 * the open animation. HideTopBar plays the close animation and deactivates the current panel.
 * _isOpen changes only after each animation ends, so a show while open, or a hide while closed,
 * returns at once. Panels are instantiated on first use and kept for reuse. Button and ribbon
 * clicks go out through events, and the ribbon sprite comes from a dictionary built in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Framework.Views.FriendsConnect;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.GUI;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;

namespace PirateKings.Assets.Scripts.Framework.Views.TopWoodBar
{
    public class TopWoodBarView : MonoBehaviour
    {
        #region Fields

        private const string WOODBAR_OPEN_STATE_NAME = "WoodBarOpen";
        private const string WOODBAR_CLOSE_STATE_NAME = "WoodBarClose";

        private const int WOODBAR_LAYER_INDEX = 0;

        /// <summary>
        /// Changes only when an open or close animation finishes, so a call made during an
        /// animation still sees the old value.
        /// </summary>
        private bool _isOpen;


        [SerializeField] private Image _woodBarIcon;
        [SerializeField] private Image _ribbonButtonImage;

        [SerializeField] private TopWoodBarRibbonIconSetting[] _ribbonIconSettings;

        /// <summary>
        /// Built in Awake from _ribbonIconSettings; a duplicate ribbon state makes Add throw.
        /// </summary>
        private Dictionary<TopWoodBarRibbonState, Sprite> _ribbonStateToSpriteDictionary;

        [SerializeField] private Transform _contentContainer;
        [SerializeField] private LeaderboardView _leaderboardPrefab;
        [SerializeField] private GiftsView _giftsPrefab;
        [SerializeField] private PremiumStoreView _premiumStorePrefab;
        [SerializeField] private FriendsConnectView _friendsConnectPrefab;

        [SerializeField] private TextMeshProUGUI _leftButtonText;
        [SerializeField] private TextMeshProUGUI _rightButtonText;

        [SerializeField] private Toggle _leftButton;
        [SerializeField] private Toggle _rightButton;

        [SerializeField] private GameObject _loadingIcon;
        [SerializeField] private Animator _animator;

        [SerializeField] private GameObject _iconArea;
        [SerializeField] private GameObject _buttonsArea;
        [SerializeField] private GameObject _textArea;

        [SerializeField] private ShopTimer _shopTimer;

        private LeaderboardView _leaderboard;
        private GiftsView _gifts;
        private PremiumStoreView _premiumStore;
        private FriendsConnectView _friendsConnectView;

        /// <summary>
        /// The last panel shown; it stays set across hides. Attack and Steal leave it unchanged, so
        /// a panel shown earlier is re-parented and re-activated by CreateContent.
        /// </summary>
        private MonoBehaviour _content;

        #endregion

        #region Properties

        public ShopTimer ShopTimer
        {
            get { return _shopTimer; }
        }

        #endregion

        #region Events

        public event Action RibbonClicked;
        public event Action<int> WoodBarButtonClicked;

        #endregion

        #region Mono Methods

        private void Awake()
        {
            CreateRibbonStateToSpriteDictionary();
        }

        #endregion

        #region Public Methods

        public IEnumerator HideTopBar()
        {
            if (!_isOpen)
            {
                yield break;
            }

            _animator.SetTrigger(WOODBAR_CLOSE_STATE_NAME);
            yield return null;

            // Read one frame after the trigger, so the length belongs to the closing clip.
            var clipLength = _animator.GetCurrentAnimatorStateInfo (WOODBAR_LAYER_INDEX).length;

            yield return new WaitForSeconds (clipLength);

            // _content is assigned only for the four panel types, so after an Attack or
            // Steal show with no earlier panel there is nothing to deactivate.
            if (_content != null)
            {
                _content.gameObject.SetActive(false);
            }

            _isOpen = false;
        }

        public IEnumerator ShowTopBar(TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            if (_isOpen)
            {
                yield break;
            }

            CreateContent(contentType, showTrigger, data);
            _animator.SetTrigger(WOODBAR_OPEN_STATE_NAME);
            yield return null;

            // Same one-frame wait as in HideTopBar, so the length is the opening clip's.
            var clipLength = _animator.GetCurrentAnimatorStateInfo(WOODBAR_LAYER_INDEX).length;
            yield return new WaitForSeconds(clipLength);

            _isOpen = true;
        }

        /// <summary>
        /// Called when one of woodbar buttons (leaderboard, gifts, etc.) clicked
        /// </summary>
        public void OnTopWoodBarButtonClick()
        {
            // Sends 0 when the left toggle is on and 1 otherwise, including when neither toggle is
            // on.
            WoodBarButtonClicked.SafeInvoke(_leftButton.isOn ? 0 : 1);
        }

        # endregion

        #region Private Methods

        private void CreateContent (TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            switch (contentType)
            {
                case TopWoodBarContentType.Leaderboard:
                    // Each panel type is instantiated once and reused on later shows.
                    _leaderboard = _leaderboard ?? Instantiate(_leaderboardPrefab);
                    _content = _leaderboard;
                    break;
                case TopWoodBarContentType.Gifting:
                    _gifts = _gifts ?? Instantiate(_giftsPrefab);
                    _content = _gifts;
                    break;
                case TopWoodBarContentType.PremiumStore:
                    _premiumStore = _premiumStore ?? Instantiate(_premiumStorePrefab);
                    // Only the store receives data, and only the friends-connect panel receives
                    // showTrigger, as its opening source.
                    _premiumStore.SetData(data);
                    _content = _premiumStore;
                    break;
                case TopWoodBarContentType.FriendsConnect:
                    _friendsConnectView = _friendsConnectView ?? Instantiate(_friendsConnectPrefab);
                    _friendsConnectView.OpeningSource = showTrigger;
                    _content = _friendsConnectView;
                    break;
                case TopWoodBarContentType.Attack:
                    break;
                case TopWoodBarContentType.Steal:
                    break;
                default:
                    // Any value outside the six cases throws before the animation starts.
                    throw new ArgumentOutOfRangeException("contentType", contentType, null);
            }

            if (_content != null)
            {
                // Passing false keeps the panel's local layout under the container.
                _content.transform.SetParent(_contentContainer, false);
                _content.gameObject.SetActive(true);
                // A panel that is not ITopWoodBarContent passes null, which shows the text area
                // instead of the icon and buttons.
                SetContent(_content as ITopWoodBarContent);
            }
        }

        private void SetContent(ITopWoodBarContent content)
        {
            _buttonsArea.SetActive(content != null);
            _iconArea.SetActive(content != null);
            _textArea.SetActive(content == null);

            if (content != null)
            {
                _woodBarIcon.sprite = content.TopWoodBarIcon;
                // The content must supply at least two buttons: index 0 fills the left toggle and
                // index 1 the right.
                _leftButtonText.text = content.Buttons[0].Text;
                _rightButtonText.text = content.Buttons[1].Text;
                _leftButton.isOn = content.Buttons[0].IsPressed;
                _rightButton.isOn = content.Buttons[1].IsPressed;
            }
        }

        public void OnRibbonClicked()
        {
            RibbonClicked.SafeInvoke();
        }
        public void SetAllTogglesOff()
        {
            // Clears every toggle in the left toggle's group.
            _leftButton.group.SetAllTogglesOff();
        }

        public void ShowLoadingIcon()
        {
            _woodBarIcon.gameObject.SetActive(false);
            _loadingIcon.SetActive(true);
        }

        public void HideLoadingIcon()
        {
            _loadingIcon.SetActive(false);
            _woodBarIcon.gameObject.SetActive(true);
        }

        public void SetRibbonState(TopWoodBarRibbonState state)
        {
            // The state must be in the dictionary; otherwise the lookup throws
            // KeyNotFoundException.
            _ribbonButtonImage.sprite = _ribbonStateToSpriteDictionary[state];
        }

        private void CreateRibbonStateToSpriteDictionary()
        {
            _ribbonStateToSpriteDictionary = new Dictionary<TopWoodBarRibbonState, Sprite>();

            foreach (var ribbonIconSetting in _ribbonIconSettings)
            {
                _ribbonStateToSpriteDictionary.Add(ribbonIconSetting.RibbonState, ribbonIconSetting.Icon);
            }
        }

        public void SetToggleButton(int buttonIndex, bool isOn)
        {
            // Index 0 picks the left toggle; any other value picks the right.
            var toggle = (buttonIndex == 0 ? _leftButton : _rightButton);
            toggle.isOn = isOn;
        }

        #endregion
    }
}
