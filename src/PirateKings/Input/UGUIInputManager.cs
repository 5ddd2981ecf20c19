using System;
using UnityEngine;
using UnityEngine.EventSystems;


namespace PirateKings.Input
{
    /// <summary>
    /// Mirrors the input mode onto the uGUI EventSystem by enabling or disabling it as a whole. The
    /// modal methods and IsLocked have no effect on input.
    /// </summary>
    public class UGUIInputManager
    {
        private EventSystem _uguiEventSystem;

        public UGUIInputManager()
        {
            // Takes whichever EventSystem exists at construction time. With none in the scene, the
            // later mode changes fail on a null reference.
            _uguiEventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
        }

        public bool IsLocked { get; protected set; }

        public event Action<SwipeDirection, float, float> OnSwipe;

        public event Action<InputMode> OnInputChange;

        public event Action<bool> OnModalChange;

        public InputMode CurrentInputMode { get; protected set; }

        public void SetInputMode(InputMode inputMode)
        {
            CurrentInputMode = inputMode;

            HandleInputMode(inputMode);
        }

        public void SetInputModeAll()
        {
            SetRaycasterEnabled(true);
        }

        public void ClearInputLock()
        {
            IsLocked = false;
        }

        public void SetModal(params GameObject[] gameObjects)
        {
        }

        public void SetRecursiveModal(params GameObject[] modal)
        {
        }

        public void AddToModal(GameObject gameObject)
        {
        }

        public void ClearModal()
        {
        }

        private void SetRaycasterEnabled(bool value)
        {
            _uguiEventSystem.enabled = value;
        }

        /// <summary>
        /// GuiOnly and UGuiOnly both keep uGUI active. None and GameWorldOnly turn it off.
        /// </summary>
        private void HandleInputMode(InputMode inputMode)
        {
            switch (inputMode)
            {
                case InputMode.GuiOnly:
                case InputMode.UGuiOnly:
                case InputMode.All:
                    SetRaycasterEnabled(true);
                    break;
                case InputMode.None:
                case InputMode.GameWorldOnly:
                    SetRaycasterEnabled(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Unknown input mode: " + inputMode);
            }
        }
    }
}
