/*
 * Handles a new player's pirate-name entry and the server's reply to it. On success it writes the
 * name to the game, login, GUI and save data and applies the returned spins; on failure it shows a
 * mapped error that reverts after three seconds. IsSendingData locks the save and skip buttons,
 * and each reply path unlocks them. InnerClose reports to the tutorial, stores the enter-name step
 * as done and closes the popup.
 */
using MideRel.Extensions;
using MideRel.Logs;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.GUI.Popups.Base;
using PirateKings.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups.FirstAvatarPopup
{
    public class AvatarEnterNamePopup : AbstractPopup
    {
        private const int MIN_NAME_LENGTH = 3;

        private const string DEFAULT_USER_NAME = "Herpa Derp";

        [SerializeField] private EnterPirateName _enterPirateName;
        [SerializeField] private FirstAvatarButtonController _firstAvatarButtonController;
        [SerializeField] private Text _errorTxtBox;
        [SerializeField] private UnityEngine.UI.Button _saveBtn;
        [SerializeField] private UnityEngine.UI.Button _skipBtn;
        [SerializeField] private GameObject _disabledSaveBtn;
        [SerializeField] private TextMeshProUGUI _validNameText;
        [SerializeField] private GameObject _showCurrentUserNameContainer;
        [SerializeField] private GameObject _enterUserNameContainer;
        [Tooltip("The color of the error message to display when invalid name has been entered")]
        [SerializeField] private Color _errorMessageColor;
        [SerializeField] private string _leftAvatarId = "1_common_pirate_avatar";
        [SerializeField] private string _rightAvatarId = "2_common_pirate_avatar";

        private bool _savedDefaultName;

        private bool _isSkipped;

        private string _newPlayersName;

        private string _randomName;

        private bool _isSendingData;

        private Color _initialErrorTxtColor;

        private bool _isNameSelectionRequired;

        /// <summary>
        /// Setting this also sets both buttons' interactable state, so they are disabled exactly
        /// while a request is pending.
        /// </summary>
        private bool IsSendingData
        {
            get { return _isSendingData; }
            set
            {
                _isSendingData = value;
                _saveBtn.interactable = !_isSendingData;
                _skipBtn.interactable = !_isSendingData;
            }
        }

        public override void Show(object data)
        {
        }

        /// <summary>
        /// Unlocks the buttons and closes on every result except a server error while updating the
        /// avatar, where the popup stays open.
        /// </summary>
        private void OnPlayerAvatarSet(PirateAvatarsInventoryCallResultType resultType)
        {
            IsSendingData = false;
            switch (resultType)
            {
                case PirateAvatarsInventoryCallResultType.ErrorUpdatingPlayerAvatarOnServer:
                    break;

                default:
                    InnerClose();
                    break;
            }
        }

        private void TraceLogPlayerInfoSending()
        {
        }

        /// <summary>
        /// A connection failure only unlocks the buttons. An invalid name shows the error, resets
        /// the entry and unlocks. A valid reply applies the name and spins.
        /// </summary>
        private void OnFinishedNameChange(EnterNameResponse enterNameResponse)
        {
            var isConnection = enterNameResponse.IsConnectionFailure;
            if (isConnection)
            {
                IsSendingData = false;
                return;
            }

            var isValid = enterNameResponse.IsValid;
            if (!isValid)
            {
                ShowErrorMessage(enterNameResponse.ErrorCode);
                _enterPirateName.ResetName();
                IsSendingData = false;
                return;
            }

            // The name is written only when selection is required, while the spins below are
            // applied in both cases.
            if (_isNameSelectionRequired)
            {
                var playerData = LoginResponseContainer.LoginResponse.PlayerMetaData;
                var name = _newPlayersName;
                GameManager.Instance.PlayerMetadata.Name = name;
                playerData.Name = name;
                GUIManager.Instance.UpdatePlayerName(_newPlayersName);
            }

            GameManager.Instance.Spins = enterNameResponse.PlayerState.Spins;
            SpinBar.Instance.ShowNextSpinTimer(enterNameResponse.PlayerState.Spins);

            var isFb = LoginResponseContainer.LoginResponse.IsConnectedToFacebook;
            // RegularUserName is saved only for players not connected to Facebook; LastPlayerName
            // is saved for everyone.
            if (!isFb)
            {
                SaveManager.RegularUserName = _newPlayersName;
            }

            SaveManager.LastPlayerName = _newPlayersName;
            // This path closes the popup only after a skip.
            if (_isSkipped)
            {
                InnerClose();
            }
        }

        private void InnerClose()
        {
            // The continue and skip flags are opposite values of _isSkipped; the tutorial step is
            // saved under the login key before Close destroys the object.
            TutorialManager.Instance.OnEnterName(didPressContinue: !_isSkipped, didPressSkip: _isSkipped,
                isCurrentNameDefaultOne: _savedDefaultName);
            SaveManager.SetIsEnterNameTutorialDone(LoginResponseContainer.LoginResponse.Key, true);
            Close();
        }

        private void ShowErrorMessage(ErrorCodeType errorCode)
        {
            _errorTxtBox.gameObject.SetActive(true);

            string errorMsg;
            // InvalidRequest and any unmapped code share the same generic message.
            switch (errorCode)
            {
                case ErrorCodeType.InvalidRequest:
                    errorMsg = PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                    break;

                case ErrorCodeType.NameAlreadyInUse:
                    errorMsg = PirateKingStrings.ChangeName.NameAlreadyExists;
                    break;

                case ErrorCodeType.NameContainsSwearWord:
                    errorMsg = PirateKingStrings.ChangeName.SwearFilter;
                    break;

                default:
                    errorMsg = PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                    break;
            }

            _errorTxtBox.text = errorMsg;
            _errorTxtBox.color = _errorMessageColor;

            // HideError runs 3 s later.
            this.Invoke(HideError, 3f);
        }

        private void HideError()
        {
            // When a name is required the box stays visible and returns to the rules text in its
            // initial color; otherwise it is hidden.
            if (_isNameSelectionRequired)
            {
                _errorTxtBox.text = PirateKingStrings.ChangeName.NameRules;
                _errorTxtBox.color = _initialErrorTxtColor;
            }
            else
            {
                _errorTxtBox.gameObject.SetActive(false);
            }
        }

        public void ButtonGuiSkip()
        {
        }
    }
}
