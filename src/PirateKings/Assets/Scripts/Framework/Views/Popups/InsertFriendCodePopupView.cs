/*
 * Runs the friend-code search panel as a small set of display states. ResetView clears everything.
 * ShowSearching and ShowMessage hide the found-player block and disable sending. ShowFoundPlayer
 * is the only state that shows a player and enables the send request button. The button handlers
 * act on nothing themselves: they raise SearchClicked with the typed code or SendRequestClicked,
 * and the listener picks the next state. Closing goes through the base popup's close report.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    /// <summary>
    /// Panel where the player types a friend's share code, sees the player found and sends a friend request.
    /// </summary>
    public class InsertFriendCodePopupView : BasePopupView
    {
        [SerializeField]
        private InputField _codeInputField;

        [SerializeField]
        private TextMeshProUGUI _messageText;

        [SerializeField]
        private GameObject _foundPlayerObject;

        [SerializeField]
        private TextMeshProUGUI _foundPlayerNameText;

        [SerializeField]
        private UnityEngine.UI.Button _sendRequestButton;

        public event Action<string> SearchClicked;
        public event Action SendRequestClicked;

        public string Code
        {
            // Reads and writes the input field directly, so ResetView's empty Code also clears
            // what the player typed.
            get { return _codeInputField.text; }
            set { _codeInputField.text = value; }
        }

        public void ResetView()
        {
            Code = string.Empty;
            _messageText.text = string.Empty;
            _foundPlayerObject.SetActive(false);
            _sendRequestButton.interactable = false;
        }

        public void ShowSearching()
        {
            _messageText.text = "Searching...";
            _foundPlayerObject.SetActive(false);
            _sendRequestButton.interactable = false;
        }

        public void ShowFoundPlayer(string playerName, string islandName)
        {
            // The island name goes into the shared message line, so a later ShowMessage or
            // ShowSearching replaces it.
            _messageText.text = islandName;
            _foundPlayerNameText.text = playerName;
            _foundPlayerObject.SetActive(true);
            // The send button is enabled only here, so a request can't be tapped while no player
            // is shown.
            _sendRequestButton.interactable = true;
        }

        public void ShowMessage(string message)
        {
            _messageText.text = message;
            _foundPlayerObject.SetActive(false);
            _sendRequestButton.interactable = false;
        }

        public void OnSearchButton()
        {
            // Passes the text exactly as typed, spaces included; the listener does any trimming or
            // checking.
            SearchClicked.SafeInvoke(Code);
        }

        public void OnSendRequestButton()
        {
            SendRequestClicked.SafeInvoke();
        }

        public void OnCloseButton()
        {
            ReportCloseClicked();
        }
    }
}
