namespace PirateKings.Game.AutoSpin
{
    using global::MideRel;
    using PirateKings.UGUi;
    using UnityEngine;

    /// <summary>
    /// Controller for the Auto Spin user interface elements.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public class AutoSpinGuiController : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private ToggleOnOff _autoSpinToggleButton;
        #endregion

        #region Fields
        private const float ENABLED_BUTTON_ALPHA = 1f;
        private const float DISABLED_BUTTON_ALPHA = 0.45f;
        #endregion

        #region Unity Events
        protected void Awake()
        {
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent -= AutoSpinControllerOnSetupCompleteEvent;
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent += AutoSpinControllerOnSetupCompleteEvent;
        }
        #endregion

        private void AutoSpinControllerOnSetupCompleteEvent()
        {
            if (!JellyServiceLocator.AutoSpinController.AutoSpinFeatureFlagEnabled)
            {
                // Destroy happens at the end of the frame, so the subscription and the update
                // below still run; the update then returns early because the flag is off.
                Destroy(gameObject);
            }

            var ckmClient = JellyServiceLocator.CkmClient;
            ckmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            ckmClient.OnPlayerIslandChanged += OnPlayerIslandChanged;

            UpdateAutoSpinToggleButton();
        }

        private void OnPlayerIslandChanged(PlayerIsland playerIsland)
        {
            // Equality only, so the setting is forced on just when the player lands exactly on the
            // minimum island, not on later islands.
            if (playerIsland.Level == JellyServiceLocator.AutoSpinController.AutospinMinIsland)
            {
                // Force Auto Spin to be active once the min island is reached to fill player in.
                JellyServiceLocator.AutoSpinController.IsAutoSpinActiveUserCtrl = true;
            }

            UpdateAutoSpinToggleButton();
        }

        private void UpdateAutoSpinToggleButton()
        {
            IAutoSpinController autoSpinController = JellyServiceLocator.AutoSpinController;

            if (!autoSpinController.AutoSpinFeatureFlagEnabled)
            {
                return;
            }

            bool isMinIslandReached = autoSpinController.IsMinIslandLevelAchieved;

            _autoSpinToggleButton.SetAlpha(isMinIslandReached ? ENABLED_BUTTON_ALPHA : DISABLED_BUTTON_ALPHA);
            _autoSpinToggleButton.SetInteractable(isMinIslandReached);
            // Shows the saved player setting, which can stay on even when the button is locked.
            _autoSpinToggleButton.SetToggleState(autoSpinController.IsAutoSpinActiveUserCtrl);
        }

        #region Callbacks
        /// <summary>
        /// Event that gets fired the "Toggle Button" gets tapped.
        /// </summary>
        public void ShowAutoSpinInfo()
        {
            bool isLocked = !JellyServiceLocator.AutoSpinController.IsMinIslandLevelAchieved;
            JellyServiceLocator.AutoSpinController.ShowAutoSpinTutorialPopup(isLocked);
        }

        /// <summary>
        /// Event that gets fired when the "Toggle Button" gets pressed.
        /// </summary>
        /// <param name="isActive">Indicates whether auto-spin is supposed to be active.</param>
        public void OnSwitchToggle(bool isActive)
        {
            AutoSpinSettingStatusTracelog(isActive);

            JellyServiceLocator.AutoSpinController.IsAutoSpinActiveUserCtrl = isActive;

            // The value passed in is the inverse of isActive.
            AnalyticsManager.UpdateAutoSpinPrefs(!isActive);
        }

        /// <summary>
        /// Logs auto-spin feature setting to trace log
        /// </summary>
        /// <param name="status"></param>
        private void AutoSpinSettingStatusTracelog(bool status)
        {
            string log = string.Format("Auto Spin Setting: {0}", status);

            JellyServiceLocator.TraceLogManager.WriteEntry(log, "Main");
        }
        #endregion

        protected void OnDestroy()
        {
            // Both subscriptions are removed so the services do not call into this destroyed
            // object.
            JellyServiceLocator.CkmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent -= AutoSpinControllerOnSetupCompleteEvent;
        }
    }
}
