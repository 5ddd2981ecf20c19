using System;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Input {
    /// <summary>
    /// Allows for multiple <see cref="IInputManager">IInputManagers</see>
    /// to be managed as if one.
    /// Callbacks from each <see cref="IInputManager"/> will
    /// be redirected to this <see cref="IInputManager"/>'s
    /// respective callbacks
    /// </summary>
    public class InputManagerGroup : IInputManager {
        /// <summary>
        /// Kept in the order added. The same manager can appear more than once, since adding does
        /// not check Contains.
        /// </summary>
        private List<IInputManager> _inputManagers;

        /// <summary>
        /// Creates an instance of a <see cref="InputManagerGroup"/>
        /// </summary>
        public InputManagerGroup() {
            _inputManagers = new List<IInputManager>();
        }

        /// <summary>
        /// Called when a swipe is detected on any of the <see cref="IInputManager"/>'s
        /// being managed by this <see cref="InputManagerGroup"/>.
        /// </summary>
        public event Action<SwipeDirection, float, float> OnSwipe;
        /// <summary>
        /// Called when a input mode change occurs in any of the <see cref="IInputManager"/>'s
        /// being managed by this <see cref="InputManagerGroup"/>.
        /// </summary>
        public event Action<InputMode> OnInputChange;

        /// <summary>
        /// Called when the modal state is changed on of the <see cref="IInputManager"/>'s
        /// being managed by this <see cref="InputManagerGroup"/>.
        /// </summary>
        public event Action<bool> OnModalChange;

        /// <query>
        /// true if a supplied <see cref="IInputManager"/> is managed by this
        /// <see cref="InputManagerGroup"/>.
        /// </query>
        public bool Contains(IInputManager inputManager) {
            // Uses the list's equality check, which is by reference unless the manager overrides
            // Equals.
            return _inputManagers.Contains(inputManager);
        }

        /// <summary>
        /// Adds an <see cref="IInputManager"/> to be managed by this
        /// <see cref="InputManagerGroup"/>.
        /// </summary>
        /// <param name="inputManager"><see cref="IInputManager"/> to be managed by this
        /// <see cref="InputManagerGroup"/></param>
        public void AddInputManager(IInputManager inputManager) {
            // Adding a manager twice subscribes twice, so each of its events then reaches this
            // group's listeners twice.
            inputManager.OnSwipe += OnSwipeCallback;
            inputManager.OnInputChange += OnInputChangeCallback;
            inputManager.OnModalChange += OnModalChangeCallback;
            _inputManagers.Add(inputManager);
        }

        /// <summary>
        /// Removes an <see cref="IInputManager"/> from being managed by this
        /// <see cref="InputManagerGroup"/>.
        /// </summary>
        /// <param name="inputManager"><see cref="IInputManager"/> to stop managing</param>
        public void RemoveInputManage(IInputManager inputManager) {
            // Removing an unknown manager throws instead of being ignored, so a mismatched add and
            // remove shows up at once.
            if(!Contains(inputManager)) throw new ArgumentOutOfRangeException("Input manager is not managed by this InputManagerGroup");
            // Removes one entry and one subscription per handler. A manager added twice stays in
            // the group, forwarding once, until it is removed again.
            _inputManagers.Remove(inputManager);

            inputManager.OnSwipe -= OnSwipeCallback;
            inputManager.OnInputChange -= OnInputChangeCallback;
            inputManager.OnModalChange -= OnModalChangeCallback;
        }

        public void SetInputMode(InputMode inputMode, bool enableLock) {
            _inputManagers.ForEach(m => m.SetInputMode(inputMode, enableLock));
        }

        public void ClearInputLock() {
            _inputManagers.ForEach(m => m.ClearInputLock());
        }

        public void SetModal(params GameObject[] gameObjects) {
            _inputManagers.ForEach(m => m.SetModal(gameObjects));
        }

        public void SetRecursiveModal(params GameObject[] modal) {
            _inputManagers.ForEach(m => m.SetRecursiveModal(modal));
        }

        public void AddToModal(GameObject gameObject) {
            _inputManagers.ForEach(m => m.AddToModal(gameObject));
        }

        public void ClearModal() {
            _inputManagers.ForEach(m => m.ClearModal());
        }

        private void OnSwipeCallback(SwipeDirection direction, float distance, float speed) {
            // Arguments are forwarded unchanged and carry no sender, so listeners cannot tell
            // which manager raised the event.
            OnSwipe.SafeInvoke(direction, distance, speed);
        }

        private void OnInputChangeCallback(InputMode inputMode) {
            OnInputChange.SafeInvoke(inputMode);
        }

        private void OnModalChangeCallback(bool isModal) {
            OnModalChange.SafeInvoke(isModal);
        }
    }
}
