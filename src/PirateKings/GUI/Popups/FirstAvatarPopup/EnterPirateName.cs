using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups.FirstAvatarPopup
{
    /// <summary>
    /// The pirate name field of the enter-name popup: reports typed names and focus changes, holds a
    /// placeholder (the generated name) and opens or closes the on-screen keyboard.
    /// </summary>
    public class EnterPirateName : MonoBehaviour
    {
        [SerializeField]
        private InputField _inputField;
        [SerializeField]
        private Text _placeholderText;

        private bool _isSettingText;
        private bool _isFocused;

        public event Action<string> OnNameChanged;
        public event Action<bool> OnInputFieldFocusChanged;

        public string Text
        {
            get { return _inputField != null ? _inputField.text : null; }
        }

        protected void Awake()
        {
            if (_inputField != null)
            {
                _inputField.onValueChanged.AddListener(OnInputValueChanged);
                _inputField.onEndEdit.AddListener(OnInputEndEdit);
            }
        }

        /// <summary>
        /// Sets the field without reporting it as a typed name.
        /// </summary>
        public void SetText(string text)
        {
            if (_inputField == null)
            {
                return;
            }
            _isSettingText = true;
            _inputField.text = text;
            _isSettingText = false;
        }

        public void SetPlaceholderText(string text)
        {
            if (_placeholderText != null)
            {
                _placeholderText.text = text;
            }
            Debugger.Log("Pirate name placeholder: " + text);
        }

        public void ResetName()
        {
            SetText(string.Empty);
        }

        /// <summary>
        /// Taps on the field call this (the field gains focus).
        /// </summary>
        public void ShowKeyboard()
        {
            if (_isFocused)
            {
                return;
            }
            _isFocused = true;
            OnInputFieldFocusChanged.SafeInvoke(true);
        }

        public void CloseKeyboard()
        {
            if (!_isFocused)
            {
                return;
            }
            _isFocused = false;
            OnInputFieldFocusChanged.SafeInvoke(false);
        }

        private void OnInputValueChanged(string value)
        {
            if (_isSettingText)
            {
                return;
            }
            OnNameChanged.SafeInvoke(value);
        }

        private void OnInputEndEdit(string value)
        {
            CloseKeyboard();
        }
    }
}
