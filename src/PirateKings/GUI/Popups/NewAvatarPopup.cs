/*
 * Popup shown after an avatar is received from a chest. Show picks the avatar id: PirateAvatar for
 * a new avatar, DuplicateAvatarId otherwise. It looks up the category, using Common when the
 * inventory has no entry, and fills the text. Use Now makes that avatar current; Back only records
 * the choice. Both log analytics at once and start CloseWithDelay. That coroutine locks input,
 * fades out, waits, reports the result and destroys the popup.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings.Assets.Scripts.Game.MyPirateAvatar.Helpers;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.Popups.Base;
using PirateKings.Input;
using TMPro;
using UnityEngine;

namespace PirateKings.GUI.Popups
{
    public class NewAvatarPopup : AbstractPopup
    {
        #region Constants

        /// <summary>
        /// Animator trigger that plays the fade-out in CloseWithDelay.
        /// </summary>
        private const string FADEOUT_TRIGGER = "FadeOut";
        /// <summary>
        /// Seconds between starting the fade and destroying the popup.
        /// </summary>
        private const float CLOSE_DELAY = 1f;

        #endregion

        #region UI Fields

        [SerializeField]
        private GameObject _newBanner;
        [SerializeField]
        private GameObject _textsAndButtons;
        [SerializeField]
        private TextMeshProUGUI _foundNewAvatarText;
        [SerializeField]
        private Animator _popupAnimator;
        [SerializeField]
        private ParticleSystem _particleSystem;

        #endregion

        #region Converted

        private PirateAvatarReceiveSequenceData _responseData;
        /// <summary>
        /// Passed to ReportNewAvatarPopupClosed, so listeners know whether Use Now or Back ended
        /// the popup.
        /// </summary>
        private bool _clickedUseNow;

        #endregion

        #region Unity Lifecycle

        /// <summary>
        /// The texts and buttons start hidden; nothing in this class turns them back on.
        /// </summary>
        protected void Awake()
        {
            _textsAndButtons.SetActive(false);
        }
        #endregion

        #region Public Actions

        public override void Show(object data)
        {
            JellyServiceLocator.GameplayEventBus.ReportNewAvatarPopupOpened();

            _responseData = (PirateAvatarReceiveSequenceData) data;
            // A duplicate avatar is looked up through DuplicateAvatarId, so the text describes
            // that id rather than PirateAvatar.
            var avatarIdToGet = _responseData.IsNew
                ? _responseData.PirateAvatar
                : _responseData.DuplicateAvatarId;
            var avatar = JellyServiceLocator.PirateAvatarsInventory[avatarIdToGet];
            var category = avatar == null
                ? PirateAvatarCategoryType.Common
                : avatar.Category;
            _foundNewAvatarText.text = string.Format(PirateKingStrings.YouGotPirateFormat, GetAvatarCategory(category));

            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.AvatarReceived, PopupTrigger.Chest, _responseData.ChestID);
        }

        /// <summary>
        /// Unknown yields an empty string, so the format string receives no category word.
        /// </summary>
        private string GetAvatarCategory(PirateAvatarCategoryType category)
        {
            return category == PirateAvatarCategoryType.Unknown
                ? string.Empty
                : category.ToLocalizedString();
        }

        public void ButtonGuiUseNow()
        {
            var avatarIdToGet = _responseData.IsNew
                ? _responseData.PirateAvatar
                : _responseData.DuplicateAvatarId;

            JellyServiceLocator.PirateAvatarsInventory.SetCurrentPlayerAvatar(avatarIdToGet);
            JellyServiceLocator.GameplayEventBus.ReportPirateAvatarUseNowClicked(avatarIdToGet);
            JellySingletonHolder<FXManager, FXManager>.Instance.EndAvatarBoughtSequence();

            _clickedUseNow = true;
            StartCoroutine(CloseWithDelay(CLOSE_DELAY));

            // Analytics are logged immediately, before the one-second delay has passed.
            LogPopupClosed(AnalyticsManager.ExtraData.UseAvatar);
        }

        public void ButtonGuiBack()
        {
            _clickedUseNow = false;
            StartCoroutine(CloseWithDelay(CLOSE_DELAY));

            LogPopupClosed(AnalyticsManager.ExtraData.PopupClosed);
        }

        private void LogPopupClosed(AnalyticsManager.ExtraData extraData)
        {
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.AvatarReceived, extraData, PopupTrigger.Chest, _responseData.ChestID);
        }

        /// <summary>
        /// Input stays locked from the start of the fade until after Destroy is requested, so no
        /// button can start a second close meanwhile.
        /// </summary>
        private IEnumerator CloseWithDelay(float delaySecs)
        {
            var closingInputLock = JellyServiceLocator.InputManager
                .LockInput(new InputLockRequest(InputMode.None, name, "closing popup"));

            StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
            _popupAnimator.SetTrigger(FADEOUT_TRIGGER);
            // Particles emitted from now on have size zero, so none appear during the fade.
            _particleSystem.startSize = 0;
            yield return new WaitForSeconds(delaySecs);

            JellySingletonHolder<FXManager, FXManager>.Instance.EndAvatarBoughtSequence();
            JellyServiceLocator.GameplayEventBus.ReportNewAvatarPopupClosed(_clickedUseNow, _responseData);

            // Unity defers object destruction to the end of the frame, so the coroutine keeps
            // running and the unlock below still executes.
            Destroy(gameObject);

            JellyServiceLocator.InputManager.UnlockInput(closingInputLock);
        }

        #endregion

        #region Internal Action

        /// <summary>
        /// A close request is treated like the Back button and always reported as handled.
        /// </summary>
        protected override bool Close()
        {
            ButtonGuiBack();
            return true;
        }

        #endregion
    }
}
