/*
 * Runs the pirate name and avatar popup. Initialize preselects the left avatar and checks the
 * player metadata to decide whether a name must still be chosen; if so, the server's generated
 * name becomes the default UserName and placeholder, otherwise the existing name is shown and can
 * be saved at once. Input events keep UserName and the save button in step, enabling save from
 * three characters. Save sends the name through CkmClient, as does skip while a name is still
 * required. ProcceedEnterNameResponse applies a valid result, then either sets the chosen avatar
 * or closes, and tutorial progress is recorded before every close.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    public class AvatarEnterNamePopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public CKMClient CkmClient { get; set; }

        /// <summary>
        /// Avatar to apply once the name is accepted; set by the left and right button handlers.
        /// </summary>
        private string SelectedAvatarId { get; set; }
        /// <summary>
        /// The name that is sent to the server; UpdateUserName and the input handlers keep it in
        /// step with the view.
        /// </summary>
        private string UserName { get; set; }

        /// <summary>
        /// Names shorter than this keep the save button disabled.
        /// </summary>
        private const int MIN_NAME_LENGTH = 3;
        private const string DEFAULT_USER_NAME = "Herpa Derp";
		
        [Inject]
        public AvatarEnterNamePopupView View { get; set; }
        [Inject]
        public IPirateAvatarsInventory PirateAvatarsInventory { get; set; }

        /// <summary>
        /// True when GameManager had no player name when the popup started; it decides whether an
        /// accepted name is written back locally and whether skip still sends a request.
        /// </summary>
        private bool _isNameSelectionRequired;
        /// <summary>
        /// Set only when a required name is saved unchanged from the generated one; passed on to
        /// the tutorial manager.
        /// </summary>
        private bool _savedDefaultName;
        /// <summary>
        /// Set by skip; after a successful response it makes the popup close without setting the
        /// avatar, and it is reported to the tutorial manager.
        /// </summary>
        private bool _isNameSelectionSkiped;

        protected override void Initialize()
        {
            base.Initialize();
            SubscribeOnViewEvnets();
            
            // Save starts disabled and is enabled below only when a name already exists.
            View.SetSaveButton(false);
            
            SetupSelectPirateAvatarButtons();
            // Avatar buttons are interactive for the life of this popup; the left avatar is
            // preselected just below, so SelectedAvatarId is never null when saving.
            View.SelectAvatarButtons.SetInteractable(true);
            OnLeftPirateButtonClick(View.LeftPirateAvatarId);

            // Show name selection panel until a name has been set. Else show valid username.
            _isNameSelectionRequired = string.IsNullOrEmpty(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name);
            
            if (_isNameSelectionRequired)
            {
                UpdateUserNameToRandom();
                View.ShowEnterUserNameContainer();
            }
            else
            {
                SetValidUserName(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name);
                View.SetSaveButton(true);
            }
        }

        protected override void Remove()
        {
            base.Remove();
            UnsubscribeFromViewEvents();
        }

        private void SubscribeOnViewEvnets()
        {
            View.EnterPirateName.OnInputFieldFocusChanged -= OnInputPirateNameFieldFocusChanged;
            View.EnterPirateName.OnInputFieldFocusChanged += OnInputPirateNameFieldFocusChanged;

            View.EnterPirateName.OnNameChanged -= OnPirateNameChanged;
            View.EnterPirateName.OnNameChanged += OnPirateNameChanged;
            
            View.SelectAvatarButtons.LeftPirateButtonClick -= OnLeftPirateButtonClick;
            View.SelectAvatarButtons.LeftPirateButtonClick += OnLeftPirateButtonClick;
            
            View.SelectAvatarButtons.RightPirateButtonClick -= OnRightPirateButtonClick;
            View.SelectAvatarButtons.RightPirateButtonClick += OnRightPirateButtonClick;

            View.SkipButtonClick -= OnSkipButtonClick;
            View.SkipButtonClick += OnSkipButtonClick;
            
            View.SaveButtonClick -= OnSaveButtonClick;
            View.SaveButtonClick += OnSaveButtonClick;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.EnterPirateName.OnNameChanged -= OnPirateNameChanged;
            View.EnterPirateName.OnInputFieldFocusChanged -= OnInputPirateNameFieldFocusChanged;
            View.SelectAvatarButtons.LeftPirateButtonClick -= OnLeftPirateButtonClick;
            View.SelectAvatarButtons.RightPirateButtonClick -= OnRightPirateButtonClick;
            View.SkipButtonClick -= OnSkipButtonClick;
            View.SaveButtonClick -= OnSaveButtonClick;
        }
        
        private void OnInputPirateNameFieldFocusChanged(bool isFocused)
        {
            // Computed from UserName before the reset below, so a blur on an empty field enables
            // save through the isEmptyPirateName branch rather than through this length check.
            var isMinNameLengthOk = IsMinNameLengthOk();
            
            if (isFocused)
            {
                View.ShowKeyboard();
                View.SetSaveButton(isMinNameLengthOk);
            }
            else
            {
                View.HideKeyboard();
                var isEmptyPirateName = string.IsNullOrEmpty(View.NameInputFieldText);
                
                // An empty field on blur falls back to the generated name. For example, UserName
                // "Jo" with field text "Jo" leaves save disabled, while clearing the text resets
                // the name and enables save.
                if (isEmptyPirateName)
                {
                    UpdateUserNameToRandom();
                }
                var shouldSaveButtonEnabled = isEmptyPirateName || isMinNameLengthOk;
                View.SetSaveButton(shouldSaveButtonEnabled);
            }
        }

        private void UpdateUserNameToRandom()
        {
            // UserName becomes the generated name, while the field itself is emptied and shows
            // that name only as placeholder text.
            var randomPirateName = GetRandomPirateName();
            UpdateUserName(randomPirateName);
            View.SetRandomNameAsPlaceholder(randomPirateName);
            View.SetName(string.Empty);
        }

        private void SetValidUserName(string validName)
        {
            UpdateUserName(validName);
            View.ShowValidUserNameContainer(validName);
        }

        private void OnPirateNameChanged(string newPirateName)
        {
            if (string.IsNullOrEmpty(newPirateName))
            {
                UpdateUserNameToRandom();
                return;
            }
            
            // For example, "Al" disables save and "Ali" enables it; the typed text is stored as
            // UserName either way.
            var isMinNameLengthOk = newPirateName.Length >= MIN_NAME_LENGTH;
            View.SetSaveButton(isMinNameLengthOk);
            
            UpdateUserName(newPirateName);
            // The stored name is written back into the input field.
            View.SetName(UserName);
        }
        
        private void OnLeftPirateButtonClick(string avatarId)
        {
            SelectedAvatarId = avatarId;
            View.SelectAvatarButtons.SelectLeftButton();
            View.SelectAvatarButtons.UnselectRightButton();
        }

        private void OnRightPirateButtonClick(string avatarId)
        {
            SelectedAvatarId = avatarId;
            View.SelectAvatarButtons.SelectRightButton();
            View.SelectAvatarButtons.UnselectLeftButton();
        }
        
        private void OnSkipButtonClick()
        {
            _isNameSelectionSkiped = true;
            View.SetSaveButton(false);
            View.HideKeyboard();

            // A still-required name is sent even on skip, using the login response's player name
            // or, if that is empty, the generated name.
            if (_isNameSelectionRequired)
            {
                var playerNameFromServer = LoginResponseContainer.LoginResponse.PlayerMetaData.Name;
                
                UserName = string.IsNullOrEmpty(playerNameFromServer)
                    ? GetRandomPirateName()
                    : playerNameFromServer;

                View.SetName(UserName);

                View.SwitchToWaitForResponseState();
                SendPlayerInfoToServer(response =>
                {
                    ProcceedEnterNameResponse(response);
                });
            }
            else
            {
                // With a name already set, skipping sends nothing: it records tutorial progress
                // and closes at once, leaving the avatar unchanged.
                UpdateTutorialData();
                CloseView(View);
            }
        }

        private void OnSaveButtonClick()
        {
            View.SetSaveButton(false);
            View.HideKeyboard();

            // The field text is compared with the generated name after its 10-character
            // truncation, so only an exact match of that text counts as saving the default.
            if (_isNameSelectionRequired && View.NameInputFieldText.Equals(GetRandomPirateName()))
            {
                _savedDefaultName = true;
            }

            // Writes only log and trace entries; the request itself goes out in
            // SendPlayerInfoToServer just below.
            SaveFullPlayerInfo();
            
            View.SwitchToWaitForResponseState();
            SendPlayerInfoToServer(response =>
            {
                ProcceedEnterNameResponse(response);
            });
        }

        private void UpdateTutorialData()
        {
            // The first two arguments are the saved and skipped outcomes, which are always
            // opposite; the done flag is stored under the login key.
            TutorialManager.Instance.OnEnterName(!_isNameSelectionSkiped, _isNameSelectionSkiped, _savedDefaultName);
            SaveManager.SetIsEnterNameTutorialDone(LoginResponseContainer.LoginResponse.Key, true);
        }

        private void ProcceedEnterNameResponse(EnterNameResponse response)
        {
            // A connection failure only returns the view from its waiting state, with no error
            // message; UserName is kept.
            if (response.IsConnectionFailure)
            {
                View.ReturnFromWaitForResponseState();
                return;
            }

            if (!response.IsValid)
            {
                // A server rejection shows a mapped message, which HideErrorMessage clears after 3
                // seconds, and the save button is re-enabled for a retry.
                View.DisplayErrorMessage(GetErrorMessage(response.ErrorCode));
                this.Invoke(HideErrorMessage, 3f);

                View.SetName(UserName);
                View.ReturnFromWaitForResponseState();
                View.SetSaveButton(true);
                return;
            }

            // Only a newly chosen name is written to GameManager, the cached login response and
            // the GUI; an existing name is left unchanged locally.
            if (_isNameSelectionRequired)
            {
                var loginResponsePlayerData = LoginResponseContainer.LoginResponse.PlayerMetaData;
                var newUserName = UserName;
                JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name = newUserName;
                loginResponsePlayerData.Name = newUserName;
                
                JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdatePlayerName(UserName);
            }
            // On every valid reply the spin count from the response replaces the local value, and
            // the spin bar timer is refreshed from it.
            JellySingletonHolder<GameManager, GameManager>.Instance.Spins = response.PlayerState.Spins; 
            JellySingletonHolder<SpinBar, SpinBar>.Instance.ShowNextSpinTimer(response.PlayerState.Spins);
            
            // RegularUserName is stored only for players not connected to Facebook, while
            // LastPlayerName is stored in both cases.
            if (!LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
                SaveManager.RegularUserName = UserName;
            
            SaveManager.LastPlayerName = UserName;

            // After a save, the chosen avatar is applied and the popup closes in its callback;
            // after a skip, the popup closes here without touching the avatar.
            if (!_isNameSelectionSkiped)
            {
                SetPlayerPirateAvatar();
            }
            else
            {
                UpdateTutorialData();
                CloseView(View);
            }
            
        }

        private void SetPlayerPirateAvatar()
        {
            View.SwitchToWaitForResponseState();
            // The callback records tutorial progress and closes the popup whatever result it
            // receives.
            PirateAvatarsInventory.SetCurrentPlayerAvatar(SelectedAvatarId, 
                true, true, true, (result) =>
                {
                    UpdateTutorialData();
                    CloseView(View);
                });
        }

        private string GetErrorMessage(ErrorCodeType errorCode)
        {
            switch (errorCode)
            {
                case ErrorCodeType.InvalidRequest:
                    return PirateKingStrings.ChangeName.ProblemWithUpdatingName;

                case ErrorCodeType.NameAlreadyInUse:
                    return PirateKingStrings.ChangeName.NameAlreadyExists;

                case ErrorCodeType.NameContainsSwearWord:
                    return PirateKingStrings.ChangeName.SwearFilter;

                default:
                    // Unknown codes fall back to the InvalidRequest message through one recursive
                    // call, which ends at that case.
                    return GetErrorMessage(ErrorCodeType.InvalidRequest);
            }
        }

        private void HideErrorMessage()
        {
            View.HideErrorMessage(_isNameSelectionRequired);
        }

        private void SendPlayerInfoToServer(Action<EnterNameResponse> callback)
        {
            CkmClient.ChangePlayerName(UserName, 1, callback);
        }

        private void SaveFullPlayerInfo()
        {
            Debugger.Log("Sending request to set player name as: " + UserName, Debugger.LogLevelType.Log);
            var request = $"Sending new player info to server: Name:    \"{UserName}\",    Avatar: {SelectedAvatarId}";
            JellyServiceLocator.TraceLogManager.WriteEntry(request);
        }

        private void SetupSelectPirateAvatarButtons()
        {
            var leftPirateAvatar = PirateAvatarsInventory[View.LeftPirateAvatarId];
            // Icons load asynchronously; each button is filled in when its callback arrives, and
            // the call result is not checked.
            leftPirateAvatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                View.SelectAvatarButtons.SetupLeftButton(View.LeftPirateAvatarId, icons.PirateInBucketSprite);
            });

            var rightPirateAvatar = PirateAvatarsInventory[View.RightPirateAvatarId];
            rightPirateAvatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                View.SelectAvatarButtons.SetupRightButton(View.RightPirateAvatarId, icons.PirateInBucketSprite);
            });
        }

        private string GetRandomPirateName()
        {
            // Depends only on the login response's generated name, so repeated calls agree, which
            // is what OnSaveButtonClick relies on. An empty name yields DEFAULT_USER_NAME, and a
            // longer one is cut, so a 14-character name keeps its first 10 characters.
            string randomPirateName = LoginResponseContainer.LoginResponse.GeneratedName;
            
            if (string.IsNullOrEmpty(randomPirateName))
            {
                randomPirateName = DEFAULT_USER_NAME;
            }
            else if (randomPirateName.Length > 10)
            {
                randomPirateName = randomPirateName.Substring(0, 10);
            }

            return randomPirateName;
        }
        
        private bool IsMinNameLengthOk()
        {
            // A null or empty UserName counts as too short.
            return !string.IsNullOrEmpty(UserName) && UserName.Length >= MIN_NAME_LENGTH;
        }

        private void UpdateUserName(string newUserName)
        {
            UserName = newUserName;
            UnityEngine.Debug.Log("USER NAME: " + UserName);
        }
    }
}
