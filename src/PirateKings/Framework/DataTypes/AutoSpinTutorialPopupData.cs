using System;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Data of the auto-spin tutorial popup: whether auto-spin is still locked (with the unlock
    /// message), the hold time in seconds that starts it, and what to run when the popup closes.
    /// </summary>
    public class AutoSpinTutorialPopupData : PopupData
    {
        public bool IsLocked { get; private set; }
        public string UnlockMessage { get; private set; }
        public int IgnitionTime { get; private set; }
        public Action CloseCallback { get; private set; }

        public AutoSpinTutorialPopupData(bool isLocked, string unlockMessage, int ignitionTime, Action closeCallback)
        {
            IsLocked = isLocked;
            UnlockMessage = unlockMessage;
            IgnitionTime = ignitionTime;
            CloseCallback = closeCallback;
        }
    }
}
