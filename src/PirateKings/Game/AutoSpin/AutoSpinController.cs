/*
 * Holds the auto-spin settings taken from the login response and decides whether auto-spin may run
 * and whether it is running. SetupController must run first: it stores the user key, timings and
 * minimum island, subscribes to island changes to track the current level, and raises
 * SetupCompleteEvent. The user toggle and the tutorial-popup flag are persisted through
 * SaveManager under that key. StartAutoSpin and StopAutoSpin flip the running flag, whose setter
 * bumps the session id, resets the spin count and controls screen sleep, then report analytics and
 * raise OnStart or OnStop.
 */
namespace PirateKings.Game.AutoSpin
{
    using System;
    using Framework.DataTypes;
    using global::MideRel;
    using global::MideRel.Extensions;
    using OsDetector;
    using UnityEngine;

    /// <summary>
    /// Controller for the Auto Spin features and functionality.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public class AutoSpinController : IAutoSpinController
    {
        #region Fields
        private int _currentIslandLevel;
        private int _autoSpinId;
        private bool _isAutoSpinRunning;
        private string _userSecretKey;
        #endregion

        #region Public Events
        public event Action SetupCompleteEvent;
        public event Action OnStart;
        public event Action OnStop;
        #endregion

        #region Properties
        /// <inheritdoc />
        public bool AutoSpinFeatureFlagEnabled
        {
            get
            {
                // Re-read from the stored login response on each access rather than cached at
                // setup.
                return IsAutoSpinFeatureEnabled(LoginResponseContainer.LoginResponse);
            }
        }

        /// <inheritdoc />
        public bool IsZeroSpinContinue { get; private set; }

        /// <inheritdoc />
        public float PreIgnitionTimeSecs { get; private set; }

        /// <inheritdoc />
        public float IgnitionTimeSecs { get; private set; }

        /// <inheritdoc />
        public float FullIgnitionTimeSecs { get; private set; }

        /// <inheritdoc />
        public int AutospinMinIsland { get; private set; }

        /// <inheritdoc />
        public int TotalAutoSpinUsed { get; set; }

        /// <inheritdoc />
        public bool IsShowTutorialPopupFlag { get; private set; }

        /// <inheritdoc />
        public bool IsMinIslandLevelAchieved
        {
            // Example: with a minimum of 5, island level 4 gives false and level 5 gives true.
            get { return _currentIslandLevel >= AutospinMinIsland; }
        }

        /// <inheritdoc />
        public bool HasShownTutorialPopup
        {
            // Both persisted values depend on _userSecretKey, which only SetupController assigns.
            get { return SaveManager.GetShowAutoSpinTutorialPopup(_userSecretKey); }
            set { SaveManager.SetShowAutoSpinTutorialPopup(_userSecretKey, value); }
        }

        /// <inheritdoc />
        public bool IsAutoSpinActiveUserCtrl
        {
            get { return SaveManager.GetAutoSpinActiveUserCtrl(_userSecretKey); }
            set
            {
                SaveManager.SetAutoSpinActiveUserCtrl(_userSecretKey, value);
            }
        }

        /// <inheritdoc />
        public bool IsAutoSpinActive
        {
            get
            {
                // All four conditions must hold, so a player below the minimum island or in a
                // tutorial is inactive even with the toggle on.
                return AutoSpinFeatureFlagEnabled &&
                       IsAutoSpinActiveUserCtrl &&
                       !TutorialManager.Instance.InTutorial &&
                       IsMinIslandLevelAchieved;
            }
        }

        /// <inheritdoc />
        public bool IsAutoSpinRunning
        {
            // The stored flag stays true after a start, but this reads false as soon as auto-spin
            // stops being active, e.g. when the user switches the toggle off.
            get { return _isAutoSpinRunning && IsAutoSpinActive; }
            private set
            {
                _isAutoSpinRunning = value;

                if (_isAutoSpinRunning)
                {
                    // Each start gets a new id, which its start and end analytics reports share,
                    // and the per-session spin count restarts at zero.
                    _autoSpinId++;
                    TotalAutoSpinUsed = 0;
                    // Keeps the screen awake while running; setting the flag to false restores the
                    // system sleep timeout.
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                }
                else
                {
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }
            }
        }
        #endregion

        #region Public Methods
        /// <inheritdoc />
        public void SetupController(LoginResponse loginResponse)
        {
            var ckmClient = JellyServiceLocator.CkmClient;
            // Removing the handler before adding it keeps a single subscription if SetupController
            // runs more than once.
            ckmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            ckmClient.OnPlayerIslandChanged += OnPlayerIslandChanged;

            // Starting from zero makes the first StartAutoSpin report id 1.
            _autoSpinId = 0;

            _userSecretKey = loginResponse.Key;

            IsShowTutorialPopupFlag = loginResponse.Variables.autospin_show_tutorial_popup;

            IsZeroSpinContinue = loginResponse.Variables.autospin_auto_continue;
            // Converts milliseconds to seconds, e.g. 1500 becomes 1.5.
            PreIgnitionTimeSecs = loginResponse.Variables.autospin_pre_ignition_time_ms / 1000f;
            IgnitionTimeSecs = loginResponse.Variables.autospin_ignition_time_ms / 1000f;
            AutospinMinIsland = loginResponse.Variables.autospin_min_island;

            _currentIslandLevel = loginResponse.Island.Level;

            // Example: 1.5 s pre-ignition plus 2 s ignition gives 3.5 s.
            FullIgnitionTimeSecs = PreIgnitionTimeSecs + IgnitionTimeSecs;

            // IsAutoSpinActive itself reads the saved toggle, so this write can only clear it. If
            // the feature flag is off, a tutorial is running or the island is below the minimum,
            // the toggle is saved as false; otherwise it stays as it was.
            IsAutoSpinActiveUserCtrl = IsAutoSpinActive;

            SpinSettingAtLoginTracelog(IsAutoSpinActive);

            // Raised after every setting above is assigned, so listeners read final values.
            SetupCompleteEvent.SafeInvoke();

            LogVariableData(loginResponse);
        }

        /// <summary>
        /// Logs auto-spin feature setting to trace log
        /// </summary>
        private void SpinSettingAtLoginTracelog(bool status)
	    {
	        string log = string.Format("Auto Spin Setting At Login: {0}", status);

	        JellyServiceLocator.TraceLogManager.WriteEntry(log, "Main");
	    }

        public bool IsAutoSpinFeatureEnabled(LoginResponse loginResponse)
        {
            var isFeatureEnabled = OsDetector.IsFeatureEnabledForCurrentPlatform
                (loginResponse.Variables.autospin_featureflag_android,
                    loginResponse.Variables.autospin_featureflag_ios,
                    loginResponse.Variables.autospin_featureflag_web);

            // Both the global switch and the current platform's flag must be true.
            return loginResponse.Variables.auto_spin_enabled && isFeatureEnabled;
        }

        /// <summary>
        /// Logs auto-spin variable data.
        /// </summary>
        /// <param name="loginResponse">Login response to extract data from.</param>
        private void LogVariableData(LoginResponse loginResponse)
        {
            Debugger.Log("autospin_show_tutorial_popup: " + loginResponse.Variables.autospin_show_tutorial_popup);
            Debugger.Log("auto_spin_enabled: " + loginResponse.Variables.auto_spin_enabled);
            Debugger.Log("autospin_auto_continue: " + loginResponse.Variables.autospin_auto_continue);
            Debugger.Log("autospin_pre_ignition_time_ms: " + loginResponse.Variables.autospin_pre_ignition_time_ms);
            Debugger.Log("autospin_ignition_time_ms: " + loginResponse.Variables.autospin_ignition_time_ms);
            Debugger.Log("autospin_min_island: " + loginResponse.Variables.autospin_min_island);
        }

        /// <inheritdoc />
        public void StartAutoSpin()
        {
            // The setter runs first, so the start report carries the new id.
            IsAutoSpinRunning = true;

            ReportAutoSpinStart();

            OnStart.SafeInvoke();
        }

        /// <inheritdoc />
        public void StopAutoSpin(bool isStoppedByUser)
        {
            IsAutoSpinRunning = false;

            // Stopping leaves the id unchanged, so the end report pairs with its start and carries
            // the spins counted through TotalAutoSpinUsed since then.
            ReportAutoSpinEnd(isStoppedByUser);

            OnStop.SafeInvoke();
        }

        /// <summary>
        /// Event that gets fired when the player island changes.
        /// </summary>
        /// <param name="playerIsland">The new player island.</param>
        private void OnPlayerIslandChanged(PlayerIsland playerIsland)
        {
            // Keeps IsMinIslandLevelAchieved current between logins.
            _currentIslandLevel = playerIsland.Level;
        }
        #endregion

        #region Popups
        public void ShowAutoSpinTutorialPopup(bool isLocked, Action onClose = null)
        {
            string levelStr = string.Format(PirateKingStrings.SimpleTextPopup.UnlockLevelFormat, AutospinMinIsland);
            // Rounded up, so a fractional time such as 3.5 s shows as 4.
            int autoSpinTimeSecs = Mathf.CeilToInt(FullIgnitionTimeSecs);
            AutoSpinTutorialPopupData data = new AutoSpinTutorialPopupData(isLocked, levelStr, autoSpinTimeSecs, onClose);
            JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.AutoSpinTutorial, data);
        }
        #endregion

        #region Analytics Tracking
        private void ReportAutoSpinStart()
        {
            AnalyticsManager.LogAutoSpinStart(_autoSpinId);
        }

        private void ReportAutoSpinEnd(bool isStoppedByUser)
        {
            AnalyticsManager.LogAutoSpinEnd(_autoSpinId, TotalAutoSpinUsed, isStoppedByUser);
        }
        #endregion
    }
}
