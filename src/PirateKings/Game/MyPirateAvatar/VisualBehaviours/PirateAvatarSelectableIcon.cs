/*
 * Drives one avatar icon in a selection list. It shows a loading state while the avatar's bucket
 * sprite loads asynchronously, then tints the icon by whether the user owns the avatar and tracks
 * selection. Ownership changes arrive through the avatar's BelongsToUserChanged event, subscribed
 * in Initialize and removed in OnDestroy. Select works only on a loaded, owned, unselected icon.
 * Clicks go to the gameplay bus with the current flags.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarSelectableIcon : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private Image _selectedVSymbol;
        
        [SerializeField] private Color _avatarIsUnavailableColor;
        private Color _avatarIsAvailableColor = Color.white;

        [SerializeField] private GameObject _loadingIcon;
        
        private PirateAvatar _pirateAvatar;

        /// <summary>
        /// Set only when a load fails with ErrorDownloadingBundle, and cleared by a later
        /// successful load. Other failures leave it as it was.
        /// </summary>
        public bool WasIncorrectlyLoaded { get; private set; }
        
        /// <summary>
        /// Empty until Initialize assigns an avatar.
        /// </summary>
        public string DisplayedAvatarId { get { return _pirateAvatar == null ? string.Empty : _pirateAvatar.Id; } }
        public bool IsSelected { get; private set; }
        public bool IsAvailable { get; private set; }

        public Rect IconRect
        {
            get { return _iconImage.rectTransform.rect; }
        }

        /// <summary>
        /// Gates Select, and is cleared at the start of every load attempt.
        /// </summary>
        private bool IsSuccessfullyLoaded { get; set; }
        
        public void OnIconClicked()
        {
            JellyServiceLocator.GameplayEventBus.ReportPirateAvatarIconClicked(_pirateAvatar.Id, IsSelected, IsAvailable);
        }
        
        public void Initialize(PirateAvatar pirateAvatar) 
        {
            _pirateAvatar = pirateAvatar;
            // Removing before adding keeps a repeated Initialize with the same avatar from
            // subscribing twice.
            _pirateAvatar.BelongsToUserChanged -= OnBelongsToUserChanged;
            _pirateAvatar.BelongsToUserChanged += OnBelongsToUserChanged;
            TryLoadVisualData();
        }

        /// <summary>
        /// Can be called again to retry. On failure the loading view stays on, so the spinner shows
        /// and the icon keeps the unavailable tint.
        /// </summary>
        public void TryLoadVisualData()
        {
            TurnOnLoadingView();
            IsSuccessfullyLoaded = false;
            _pirateAvatar.GetIconsVisualDataAsync((callResult, icons) =>
                {
                    if (callResult != PirateAvatarsInventoryCallResultType.Success)
                    {
                        if (callResult == PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle)
                        {
                            WasIncorrectlyLoaded = true;
                        }
                        return;
                    }
                    IsSuccessfullyLoaded = true;
                    WasIncorrectlyLoaded = false;
                    // A null icon set or null sprite keeps the current image.
                    if (icons != null)
                    {
                        SetAvatarSprites(icons.PirateInBucketSprite);
                    }
                    TurnOffLoadingView();
                    // Replaces the unavailable tint set by the loading view with the tint for
                    // current ownership.
                    SetAvailability(_pirateAvatar.BelongsToUser);
                });
        }

        private void SetAvatarSprites(Sprite inBuckedSprite)
        {
            if (inBuckedSprite == null)
            {
                return;
            }
            _iconImage.sprite = inBuckedSprite;
        }

        /// <summary>
        /// Returns true only when this call changed the state. A false result leaves the view
        /// untouched.
        /// </summary>
        public bool Select()
        {
            if (!IsSuccessfullyLoaded) { return false; }

            if (!IsAvailable)
            {
                return false;
            }

            if (IsSelected)
            {
                return false;
            }

            IsSelected = true;
            SwitchToSelectedView();
            return true;
        }

        public void Deselect()
        {
            if (!IsSelected) { return; }
            if (!IsSelected) return;
            IsSelected = false;
            SwitchToUnselectedView();
        }

        private void OnDestroy() {
            if (_pirateAvatar != null) {
                _pirateAvatar.BelongsToUserChanged -= OnBelongsToUserChanged;
            }
        }
        
        private void OnBelongsToUserChanged(bool belongsToUser) {
            SetAvailability(belongsToUser);
        }

        private void TurnOnLoadingView()
        {
            _iconImage.gameObject.SetActive(true);
            // The loading state reuses the unavailable tint.
            _iconImage.color = _avatarIsUnavailableColor;
            _loadingIcon.SetActive(true);
        }

        private void TurnOffLoadingView()
        {
            if (_loadingIcon == null)
            {
                return;
            }
            _loadingIcon.SetActive(false);
        }

        private void SwitchToSelectedView()
        {
            _selectedVSymbol.gameObject.SetActive(true);
            _selectedVSymbol.enabled = true;
        }

        private void SwitchToUnselectedView()
        {
            _selectedVSymbol.gameObject.SetActive(false);
            _selectedVSymbol.enabled = false;
        }

        private void SetAvailability(bool isAvailable) {
            IsAvailable = isAvailable;

            if (IsAvailable)
            {
                SwitchToAvailableView();
            }
            else
            {
                SwitchToUnvailableView();
            }
        }

        private void SwitchToAvailableView()
        {
            _iconImage.color = _avatarIsAvailableColor;
        }

        private void SwitchToUnvailableView()
        {
            _iconImage.color = _avatarIsUnavailableColor;
        }
    }
}
