/*
 * Drives the avatar collection screen: per-category displayers, a large stand-pose image of the
 * selected avatar, a collected-count text and a vertical scroll view. Initialize fills every
 * displayer, writes the count and scrolls to the top. Gameplay bus events then keep the screen
 * current: clicks and "use now" change the selection, and added avatars get icons in their
 * category. A closed new-avatar popup starts an input-locked sequence that scrolls to the avatar's
 * category, plays star and vortex effects, marks the avatar owned and later unlocks input.
 * Selection state lives in the icons and is found by searching the displayers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.Events;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarInventoryDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Timings for the new-avatar sequence. They cover the star flight, the wait after that
        /// flight before the particle burst, the vortex lifetime (which is also the input-lock
        /// time) and the scroll tween.
        /// </summary>
        private const float STAR_EFFECT_LENGTH = 1.3f;
        private const float STAR_FINALIZE_EFFECT_LENGTH = 0.85f;
        private const float FINAL_EFFECT_LENGTH = 2f;
        private const float SCROLL_EFFECT_LENGTH = 1f;

        [SerializeField]
        private PirateAvatarCategoryDisplayer[] _categoryDisplayers;

        [SerializeField]
        private Image _bigPirateAvatarIcon;

        [SerializeField]
        private Image _bucketFrontSide;

        [SerializeField]
        private Image _bucketBackSide;

        [SerializeField]
        private Text _avatarsCollectedText;

        [SerializeField]
        private ScrollRect _displayerScrollRect;

        [SerializeField]
        private GameObject _newAvatarEffectPrefab;

        [SerializeField]
        private RectTransform _starFinalPosition;

        [SerializeField]
        private ParticleSystem _starsEffectParticleSystem;
        
        private Color _ghostColor = new Color(0.175f, 0.175f, 0.175f);

        private InputLockObject _animationInputLock;

        private IPirateAvatarsInventory Inventory
        {
            get { return JellyServiceLocator.PirateAvatarsInventory; }
        }

        private RectTransform _bigAvatarIconRectTransform;

        /// <summary>
        /// In Unity's ScrollRect, a vertical normalized position of 1 is the top of the content.
        /// </summary>
        private const float INITIAL_PIRATE_AVATAR_SCROLLER_NORMALIZED_POSITION = 1f;

        private RectTransform BigAvatarIconRectTransform
        {
            // Looks up the big icon's RectTransform on first use and caches it.
            get
            {
                if (_bigAvatarIconRectTransform == null)
                {
                    _bigAvatarIconRectTransform = _bigPirateAvatarIcon.GetComponent<RectTransform>();
                }
                return _bigAvatarIconRectTransform;
            }
        }

        private void Awake()
        {
            SubscribeToGameplayEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromGameplayEvents();
        }

        private void GameplayEventBusOnNewAvatarPopupClosed(bool clickedUseNow, PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            var avatar = GetAvatarToUse(avatarSequenceData);
            var avatarIcon = GetAvatarIconById(avatar);
            // Returns before any input lock is taken when no displayer holds an icon for the
            // avatar, so neither the sequence nor the delayed unlock follows.
            if (avatarIcon == null)
            {
                return;
            }

            // remove input block once anim is done
            _animationInputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, this.name, "new avatar anim sequence", false));

            // A temporary tween component scrolls from the current position to the category's
            // value. Its completion handler destroys it, then plays the effects and, for "use
            // now", selects the avatar.
            var tweener = this.gameObject.AddComponent<ValueToTween>();

            var normalizedScrollValue = CalculateNormalizedScrollValue(avatarSequenceData);
            tweener.OnValueChanged += delegate(float value)
            {
                _displayerScrollRect.verticalNormalizedPosition = value;
            };
            tweener.OnTweenComplete += delegate
            {
                Destroy(tweener);
                tweener = null;
                PlayNewAvatarAnimationSequence(avatarSequenceData, avatarIcon);
                if (clickedUseNow)
                {
                    SetSelectedAvatarById(avatar);
                }
            };
            tweener.Play(_displayerScrollRect.verticalNormalizedPosition, normalizedScrollValue, SCROLL_EFFECT_LENGTH, Easing.EaseType.EaseOutQuart, 0f, false);
        }

        private void PlayNewAvatarAnimationSequence(PirateAvatarReceiveSequenceData avatarSequenceData, PirateAvatarSelectableIcon avatarIcon)
        {
            // Stars play only for a new avatar or when a duplicate id is set. The vortex, the
            // ownership update and the delayed unlock run in every case.
            if (avatarSequenceData.IsNew || !avatarSequenceData.DuplicateAvatarId.IsNullOrEmpty())
            {
                // button scale things and star firework animation
                PlayStarSequence(avatarIcon);
            }

            StartCoroutine(PlayVortexEffect(avatarIcon));
            SetNewAvatarState(avatarSequenceData);
            // The unlock is delayed by FINAL_EFFECT_LENGTH, the same wait the vortex coroutine
            // uses before destroying its effect.
            this.Invoke(FinalEffectUnlockInput, FINAL_EFFECT_LENGTH);
        }

        private void FinalEffectUnlockInput()
        {
            JellyServiceLocator.InputManager.UnlockInput(_animationInputLock);
        }

        private void PlayStarSequence(PirateAvatarSelectableIcon avatarIcon)
        {
            var avatarFinalPosition = avatarIcon.transform.position;
            // The flying star starts half the icon rect's height below the icon's position, with z
            // matched to the target position.
            avatarFinalPosition.y -= avatarIcon.IconRect.height * 0.5f;
            avatarFinalPosition.z = _starFinalPosition.position.z;
            JellySingletonHolder<GUIManager, GUIManager>.Instance.AvatarMenuFlyingStar.Play(avatarFinalPosition, _starFinalPosition.position, STAR_EFFECT_LENGTH, true);
            // The particle burst fires 1.3 + 0.85 = 2.15 after the star starts, which is 0.85
            // after its 1.3 flight ends.
            this.Invoke(FinalStarEffect, STAR_EFFECT_LENGTH + STAR_FINALIZE_EFFECT_LENGTH);
        }

        private void FinalStarEffect()
        {
            _starsEffectParticleSystem.Play();
        }

        /// <summary>
        /// Spawns the effect under the icon and plays the listed sound. It destroys the effect
        /// after FINAL_EFFECT_LENGTH seconds.
        /// </summary>
        private IEnumerator PlayVortexEffect(PirateAvatarSelectableIcon avatarIcon)
        {
            var effect = Instantiate(_newAvatarEffectPrefab);
            effect.transform.SetParent(avatarIcon.transform, false);
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AvatarListed);
            yield return new WaitForSeconds(FINAL_EFFECT_LENGTH);
            Destroy(effect.gameObject);
        }

        private void SetNewAvatarState(PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            var avatar = GetAvatarToUse(avatarSequenceData);
            var avatarData = JellyServiceLocator.PirateAvatarsInventory[avatar];
            // Ownership is set before the count text is rebuilt, because that text reads
            // OwnedAvatarCount.
            avatarData.BelongsToUser = true;

            SetCollectedAvatarsText();

            AnalyticsManager.UpdateUniqueAvatars();
        }

        private float CalculateNormalizedScrollValue(PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            // Maps each category to its slot counted up from the bottom of the scroll view, then
            // divides by the last slot index. Without Special avatars there are 3 entries and the
            // divisor is 2, so Common gives 2/2 = 1 (top), Rare 0.5 and Legendary 0. With Special
            // avatars each slot moves up one and Special gets 0. That makes 4 entries with divisor
            // 3, so Common gives 1, Rare 0.67, Legendary 0.33 and Special 0.
            var rarityCategoryCount = new Dictionary<PirateAvatarCategoryType, int>
            {
                { PirateAvatarCategoryType.Common, 2 },
                { PirateAvatarCategoryType.Rare, 1 },
                { PirateAvatarCategoryType.Legendary, 0 },
            };
            var specialAvatars = JellyServiceLocator.PirateAvatarsInventory[PirateAvatarCategoryType.Special];
            if (specialAvatars.Count != 0)
            {
                rarityCategoryCount[PirateAvatarCategoryType.Common]++;
                rarityCategoryCount[PirateAvatarCategoryType.Rare]++;
                rarityCategoryCount[PirateAvatarCategoryType.Legendary]++;
                rarityCategoryCount[PirateAvatarCategoryType.Special] = 0;
            }

            var avatar = GetAvatarToUse(avatarSequenceData);
            var avatarData = JellyServiceLocator.PirateAvatarsInventory[avatar];
            // The indexer throws KeyNotFoundException for a category absent from the map, such as
            // Special while no Special avatars exist.
            var categoryCount = rarityCategoryCount[avatarData.Category];
            var scrollValue = (float)categoryCount / (rarityCategoryCount.Values.Count - 1);
            // Clamp01 keeps the result within the ScrollRect's 0 to 1 range.
            var clampedScrollValue = Mathf.Clamp01(scrollValue);
            
            return clampedScrollValue;
        }

        public void SetSelectedAvatarById(string avatarId)
        {
            // Deselecting must come first. GetCurrentlySelectedIcon returns the first selected
            // icon it finds, so running it after Select could find and deselect the new icon.
            DeselectPreviouslySelectedIcon();
            SelectPirateAvatarIconById(avatarId);
            SetBigPirateAvatarIconById(avatarId);
        }

        private void SelectPirateAvatarIconById(string avatarId)
        {
            var avatarIcon = GetAvatarIconById(avatarId);

            if (avatarIcon != null)
            {
                avatarIcon.Select();
            }
        }

        private void DeselectPreviouslySelectedIcon()
        {
            var currentlySelectedIcon = GetCurrentlySelectedIcon();

            if (currentlySelectedIcon != null)
            {
                currentlySelectedIcon.Deselect();
            }
        }

        private void SetBigPirateAvatarIconById(string avatarId)
        {
            PirateAvatar avatar = JellyServiceLocator.PirateAvatarsInventory[avatarId];

            // The sprite arrives asynchronously. The image's pivot is then set from the sprite, so
            // the stand pose is placed by its own pivot rather than the previous one.
            avatar.GetStandPoseSprite((callResult, standPose) =>
            {
                _bigPirateAvatarIcon.sprite = standPose;
                BigAvatarIconRectTransform.pivot = standPose.NormalizedPivot();
            });
        }

        private PirateAvatarSelectableIcon GetCurrentlySelectedIcon()
        {
            // Displayers are searched in their serialized order. The first selected icon wins, and
            // the result is null if none is selected.
            foreach (var displayer in _categoryDisplayers)
            {
                var icon = displayer.GetSelectedIcon();
                if (icon != null)
                    return icon;
            }

            return null;
        }

        private PirateAvatarSelectableIcon GetAvatarIconById(string avatarId)
        {
            foreach (var displayer in _categoryDisplayers)
            {
                // HasAvatar guards the displayer's dictionary indexer, which throws for unknown
                // ids.
                if (displayer.HasAvatar(avatarId))
                    return displayer.GetAvatarIconById(avatarId);
            }

            return null;
        }

        public string SelectedAvatarId
        {
            get
            {
                var avatarIcon = GetCurrentlySelectedIcon();
                // Returns an empty string, not null, when nothing is selected.
                return avatarIcon == null ? string.Empty : avatarIcon.DisplayedAvatarId;
            }
        }

        public void Initialize()
        {
            // Icons are built before the count text and the scroll reset, which leaves the view at
            // the top.
            LoadAndDisplayAvatars();
            SetCollectedAvatarsText();
            ResetScrollerPosition();
        }

        private void ResetScrollerPosition()
        {
            _displayerScrollRect.verticalNormalizedPosition = INITIAL_PIRATE_AVATAR_SCROLLER_NORMALIZED_POSITION;
        }

        private void SetCollectedAvatarsText()
        {
            var availableAvatarPresentedInInventory = this.Inventory.PresentedInInventoryCount;
            // The format arguments are the owned count, then the count of avatars presented in the
            // inventory. This also runs on every localization change.
            _avatarsCollectedText.text = string.Format(PirateKingStrings.PirateAvatar.AvatarsCollected, this.Inventory.OwnedAvatarCount, availableAvatarPresentedInInventory);
        }

        private void LoadAndDisplayAvatars()
        {
            foreach (var displayer in _categoryDisplayers)
            {
                displayer.LoadAndDisplayAvatars();
            }
        }

        public void LoadIncorrectlyLoadedIcons()
        {
            foreach(var displayer in _categoryDisplayers)
            {
                displayer.LoadIncorrectlyLoadedIcons();
            }
        }

        private bool GhostAvatarPointerUpHandled { get; set; }
        private bool GhostShouldBeHandledByDragEnd { get; set; }

        private void SubscribeToGameplayEvents()
        {
            LocalizationManager.OnLocalizeEvent += SetCollectedAvatarsText;

            var gameplayEvents = JellyServiceLocator.GameplayEventBus;
            // Each handler is removed before it is added, so running this again leaves one
            // subscription rather than a duplicate.
            gameplayEvents.PirateAvatarIconClicked -= OnPirateAvatarIconClicked;
            gameplayEvents.PirateAvatarIconClicked += OnPirateAvatarIconClicked;

            gameplayEvents.PirateAvatarUseNowClicked -= OnUseNowPopupButtonClicked;
            gameplayEvents.PirateAvatarUseNowClicked += OnUseNowPopupButtonClicked;

            gameplayEvents.CurrentPlayerAvatarChanged -= OnCurrentPlayerAvatarChanged;
            gameplayEvents.CurrentPlayerAvatarChanged += OnCurrentPlayerAvatarChanged;

            gameplayEvents.PirateAvatarAddedToCategory -= OnPirateAvatarAddedToCategory;
            gameplayEvents.PirateAvatarAddedToCategory += OnPirateAvatarAddedToCategory;

            gameplayEvents.NewAvatarPopupClosed += GameplayEventBusOnNewAvatarPopupClosed;
        }

        private void UnsubscribeFromGameplayEvents()
        {
            LocalizationManager.OnLocalizeEvent -= SetCollectedAvatarsText;

            var gameplayEvents = JellyServiceLocator.GameplayEventBus;
            gameplayEvents.PirateAvatarIconClicked -= OnPirateAvatarIconClicked;
            gameplayEvents.PirateAvatarUseNowClicked -= OnUseNowPopupButtonClicked;
            gameplayEvents.CurrentPlayerAvatarChanged -= OnCurrentPlayerAvatarChanged;
            gameplayEvents.PirateAvatarAddedToCategory -= OnPirateAvatarAddedToCategory;
            gameplayEvents.NewAvatarPopupClosed -= GameplayEventBusOnNewAvatarPopupClosed;
        }
        
        private void OnPirateAvatarAddedToCategory(PirateAvatarCategoryType category, PirateAvatar avatar)
        {
            // Events for a category that has no displayer are ignored.
            var categoryDisplayer = GetDisplayerByCategory(category);
            if (categoryDisplayer == null)
            {
                return;
            }

            categoryDisplayer.AddAvatar(avatar);
        }

        private void OnUseNowPopupButtonClicked(string avatarId)
        {
            SetSelectedAvatarById(avatarId);
        }

        private void OnCurrentPlayerAvatarChanged(PirateAvatar avatar)
        {
            var iconWithMyAvatar = GetCurrentlySelectedIcon();

            // Does nothing when no icon is selected or the selected icon already shows the new
            // avatar. In particular, it never creates a first selection.
            if (iconWithMyAvatar == null)
                return;
            
            if (iconWithMyAvatar.DisplayedAvatarId.Equals(avatar.Id))
                return;
            
            SetSelectedAvatarById(avatar.Id);
        }

        private void OnPirateAvatarIconClicked(string avatarId, bool iconWasSelectedBefore, bool avatarAvailable)
        {
            // Clicks on unavailable avatars and on the already selected icon are ignored.
            // Otherwise the selection changes and the change is reported back on the bus.
            if (!avatarAvailable)
            {
                return;
            }
            if (iconWasSelectedBefore)
            {
                return;
            }

            SetSelectedAvatarById(avatarId);
            JellyServiceLocator.GameplayEventBus.ReportSelectedPirateAvatarIconChanged(avatarId);
        }

        private PirateAvatarCategoryDisplayer GetDisplayerByCategory(PirateAvatarCategoryType category)
        {
            PirateAvatarCategoryDisplayer categoryDisplayer = null;
            // The loop has no break, so when several displayers share a category the last match is
            // returned.
            foreach (var pirateAvatarCategoryDisplayer in _categoryDisplayers)
            {
                if (pirateAvatarCategoryDisplayer.DisplayerCategory == category)
                {
                    categoryDisplayer = pirateAvatarCategoryDisplayer;
                }
            }

            return categoryDisplayer;
        }

        private string GetAvatarToUse(PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            // For a new avatar the PirateAvatar field holds the id. Otherwise the duplicate's id
            // is used.
            return avatarSequenceData.IsNew ? avatarSequenceData.PirateAvatar : avatarSequenceData.DuplicateAvatarId;
        }
    }
}
