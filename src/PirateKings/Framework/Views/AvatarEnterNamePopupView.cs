/*
 * Runs a popup for choosing an avatar and entering a pirate name. Callers either show a container
 * with a name already judged valid or open the entry container, which shows the rules text and
 * requests the keyboard. The error text then switches between the rules text in its original color
 * and error messages in _errorMessageColor. Save and Skip clicks go out as events, and the
 * wait-for-response pair locks and unlocks the inputs around a request.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI.Popups.FirstAvatarPopup;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
	public class AvatarEnterNamePopupView : BasePopupView
	{
		[SerializeField]
		private FirstAvatarButtonController _selectAvatarButtons;
		[SerializeField]
		private EnterPirateName _enterPirateName;
		[SerializeField]
		private Text _errorText;
		[SerializeField]
		private UnityEngine.UI.Button _saveButton;
		[SerializeField]
		private UnityEngine.UI.Button _skipButton;
		[SerializeField]
		private GameObject _disabledSaveButton;
		[SerializeField]
		private GameObject _showCurrentUserNameContainer;
	    [SerializeField]
	    private TMPro.TextMeshProUGUI _validNameText;
        [SerializeField]
        private GameObject _enterUserNameContainer;
      
        [SerializeField]
	    private Color _errorMessageColor;
        /// <summary>
        /// Holds the error text's color as set in the scene; Awake captures it so
        /// HideErrorMessage(true) can restore it after an error has recolored the text.
        /// </summary>
        private Color _initialiErrorColor;

        /// <summary>
        /// Default IDs for the two avatar choices; they can be changed in the Inspector and are
        /// read through the properties below.
        /// </summary>
        [SerializeField]
        private string _leftPirateAvatarId = "1_common_pirate_avatar";
        [SerializeField]
        private string _rightPirateAvatarId = "2_common_pirate_avatar";

        public event Action SaveButtonClick;
		public event Action SkipButtonClick;

        public string LeftPirateAvatarId
        {
            get
            {
                return _leftPirateAvatarId;
            }
        }

        public string RightPirateAvatarId
        {
            get
            {
                return _rightPirateAvatarId;
            }
        }

        public FirstAvatarButtonController SelectAvatarButtons
		{
			get
			{
				return _selectAvatarButtons;
			}
		}

        public EnterPirateName EnterPirateName
        {
            get
            {
                return _enterPirateName;
            }
        }

		public string NameInputFieldText
		{
			get
			{
				// Returns an empty string instead of null when the entry field has no text, so
				// callers can check its length directly.
				return _enterPirateName.Text ?? string.Empty;
			}
		}

        private void SetValidNewPlayerName(string playerName)
        {
            _validNameText.text = playerName;
        }

        public void ShowValidUserNameContainer(string validUserName)
        {
            SetValidNewPlayerName(validUserName);
            _showCurrentUserNameContainer.SetActive(true);
        }

        public void ShowEnterUserNameContainer()
        {
            _enterUserNameContainer.SetActive(true);
            _errorText.gameObject.SetActive(true);
            _errorText.text = PirateKingStrings.ChangeName.NameRules;
            // Instead of opening the keyboard right away, this passes ShowKeyboard to the Invoke
            // extension with the delay_before_enter_name value from the login response.
            this.Invoke(ShowKeyboard, LoginResponseContainer.LoginResponse.Variables.delay_before_enter_name);
        }

        public void SetRandomNameAsPlaceholder(string randomName)
        {
            _enterPirateName.SetPlaceholderText(randomName);
        }

        public void SetName(string placeholderName)
        {
            _enterPirateName.SetText(placeholderName);
        }

        public void ShowKeyboard()
        {
            _enterPirateName.ShowKeyboard();
        }

        public void HideKeyboard()
        {
            _enterPirateName.CloseKeyboard();
        }

        public void SetSaveButton(bool isEnabled)
        {
            // Exactly one of the two is visible: the real save button or the disabled save object.
            _saveButton.gameObject.SetActive(isEnabled);
            _disabledSaveButton.SetActive(!isEnabled);
        }

		protected override void Awake()
		{
			base.Awake();
            // Must run before any HideErrorMessage(true) call, or the restored color would be the
            // all-zero default Color.
            _initialiErrorColor = _errorText.color;
		}

		public void SaveButtonClickHandler()
		{
			SaveButtonClick.SafeInvoke();
		}

		public void SkipButtonClickHandler()
		{
			SkipButtonClick.SafeInvoke();
		}

		public void DisplayErrorMessage(string errorMessage)
		{
            _errorText.gameObject.SetActive(true);
			_errorText.text = errorMessage;
            _errorText.color = _errorMessageColor;
		}

        public void HideErrorMessage(bool isNameSelectionRequired)
        {
            // True restores the rules text in its original color and keeps it shown; false hides
            // the text object, which ShowEnterUserNameContainer or DisplayErrorMessage turn back
            // on.
            if(isNameSelectionRequired)
            {
                _errorText.text = PirateKingStrings.ChangeName.NameRules;
                _errorText.color = _initialiErrorColor;
            }
            else
            {
                _errorText.gameObject.SetActive(false);
            }
        }

		public void SwitchToWaitForResponseState()
		{
			this._saveButton.interactable = false;
            this._skipButton.interactable = false;
            // Locks save, skip and the avatar buttons while a request is pending;
            // ReturnFromWaitForResponseState unlocks all three, so any earlier non-interactable
            // state is not kept.
            SelectAvatarButtons.SetInteractable(false);
		}

		public void ReturnFromWaitForResponseState()
		{
			_saveButton.interactable = true;
            _skipButton.interactable = true;
            SelectAvatarButtons.SetInteractable(true);
		}
	}
}
