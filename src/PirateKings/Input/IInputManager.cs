/*
 * Exposes swipes as a direction plus two floats, along with input-mode and modal changes.
 * SetInputMode takes an enableLock flag, and ClearInputLock drops that lock.
 */
using UnityEngine;
using System;

namespace PirateKings.Input
{
    public interface IInputManager
    {
        event Action<SwipeDirection, float, float> OnSwipe;
        event Action<InputMode> OnInputChange;
        event Action<bool> OnModalChange;

        void SetInputMode(InputMode inputMode, bool enableLock);
        void ClearInputLock();

        void SetModal(params GameObject[] gameObjects);
        void SetRecursiveModal(params GameObject[] modal);
        void AddToModal(GameObject gameObject);
        void ClearModal();
    }
}
