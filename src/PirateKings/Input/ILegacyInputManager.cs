/*
 * Older input API. LockInput returns an InputLockObject that is handed back to UnlockInput, so
 * each lock is released by its own token. It also exposes the current mode, an Enabled switch and
 * modal object sets.
 */
using UnityEngine;
using System;

namespace PirateKings.Input
{
    public interface ILegacyInputManager
    {
        event Action<SwipeDirection, float, float> OnSwipe;
        event Action<InputMode> OnInputChange;
        event Action<bool> OnModalChange;

        InputMode CurrentInputMode { get; }
        bool Enabled { get; set; }
        InputLockObject LockInput(InputLockRequest inputLockRequest);
        void UnlockInput(InputLockObject inputLockObject);

        void PrintInputLock();
        void SetModal(params GameObject[] modal);
        void ClearModal();
        void SetRecursiveModal(params GameObject[] target);
        void AddToModal(GameObject newObject);
    }
}
