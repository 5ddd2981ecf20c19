/*
 * Describes the auto-spin feature as a controller set up from a LoginResponse through
 * SetupController, which tells listeners through SetupCompleteEvent, OnStart and OnStop.
 * StartAutoSpin and StopAutoSpin drive it, and the stop call records whether the user caused the
 * stop.
 */
using System;

namespace PirateKings.Game.AutoSpin
{
    public interface IAutoSpinController
    {
        event Action SetupCompleteEvent;

        event Action OnStart;

        event Action OnStop;

        bool AutoSpinFeatureFlagEnabled { get; }

        bool IsZeroSpinContinue { get; }

        float PreIgnitionTimeSecs { get; }

        float IgnitionTimeSecs { get; }
        float FullIgnitionTimeSecs { get; }

        int AutospinMinIsland { get; }

        bool HasShownTutorialPopup { get; set; }

        bool IsShowTutorialPopupFlag { get; }

        /// <summary>
        /// Unlike IsAutoSpinActive and IsAutoSpinRunning, this flag has a setter, so code outside
        /// the controller can change it.
        /// </summary>
        bool IsAutoSpinActiveUserCtrl { get; set; }

        bool IsAutoSpinActive { get; }

        bool IsAutoSpinRunning { get; }

        bool IsMinIslandLevelAchieved { get; }

        int TotalAutoSpinUsed { get; set; }

        void SetupController(LoginResponse loginResponse);

        void StartAutoSpin();

        void StopAutoSpin(bool isStoppedByUser);

        void ShowAutoSpinTutorialPopup(bool isLocked, Action onClose = null);
    }
}
