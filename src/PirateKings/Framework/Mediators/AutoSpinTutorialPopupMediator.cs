/*
 * Shows the auto-spin tutorial popup. On initialization it subscribes to the view's buttons, locks
 * input to UI-only interaction, and switches the view to its locked or unlocked layout according
 * to the popup data. Both the got-it and the close button end in ClosePopup, which releases the
 * input lock, closes the view, and then runs the data's close callback.
 */
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using PirateKings.Input;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators
{
    public class AutoSpinTutorialPopupMediator : BasePopupMediator<AutoSpinTutorialPopupData>
    {
        [Inject]
        public ILegacyInputManager InputManager { get; set; }
        
        [Inject]
        public AutoSpinTutorialPopupView View { get; set; }

        /// <summary>
        /// Handle returned by LockInput; the same object must be handed back to UnlockInput to
        /// release the lock.
        /// </summary>
        private InputLockObject _inputLock;

        protected override void Initialize()
        {
            base.Initialize();

            SubscribeToViewEvents();

            LockInput();
            SetViewState();
        }

        protected override void Remove()
        {
            base.Remove();

            UnsubscribeFromViewEvents();
        }

        private void SubscribeToViewEvents()
        {
            View.GotItButtonClick -= OnGotItButtonClick;
            View.GotItButtonClick += OnGotItButtonClick;
            
            View.CloseClicked -= CloseClicked;
            View.CloseClicked += CloseClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.GotItButtonClick -= OnGotItButtonClick;
            View.CloseClicked -= CloseClicked;
        }

        private void SetViewState()
        {
            // A locked feature shows the unlock message together with the ignition time; an
            // unlocked one shows only the ignition time.
            if (PopupData.IsLocked)
                View.SwitchToFeatureOffView(PopupData.UnlockMessage, PopupData.IgnitionTime);
            else
                View.SwitchToFeatureOnView(PopupData.IgnitionTime);
        }

        private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Auto-Spin", "Auto-Spin popup"));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }
        
        private void CloseClicked()
        {
            ClosePopup();
        }

        private void OnGotItButtonClick()
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            // Input is released before the view closes and before the callback runs, so anything
            // the callback opens is not held back by this popup's UGuiOnly lock.
            UnlockInput();

            CloseView(View);
            
            PopupData.CloseCallback.SafeInvoke();
        }
    }
}
