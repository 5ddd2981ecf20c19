/*
 * While the popup is open, it turns off the Android input's exit-popup flag and hooks
 * OnClosePopup, so a back press closes this popup instead of opening another. Remove undoes both
 * and sets the flag back on. Play, the close button, a close request and back all lead to
 * OnPlayClick, which closes the view. Exit only dispatches CloseApplicationSignal and does not
 * close the view itself.
 */
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.System;
using PirateKings.Framework.Views;

namespace PirateKings.Framework.Mediators
{
    /// <summary>
    /// The "leave the game?" popup the back button opens: Play or close keeps playing, Exit quits.
    /// While it is open, another back press closes it instead of asking again.
    /// </summary>
    public class ExitApplicationPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public ExitApplicationPopupView View { get; set; }

        [Inject]
        public CloseApplicationSignal CloseApplicationSignal { get; set; }

        protected override void Initialize()
        {
            // Each handler is removed before it is added, so a repeated Initialize leaves one
            // subscription per event.
            View.PlayClick -= OnPlayClick;
            View.PlayClick += OnPlayClick;
            View.ExitClick -= OnExitClick;
            View.ExitClick += OnExitClick;
            // The close button goes to the same handler as Play, so closing means continuing to
            // play.
            View.CloseClicked -= OnPlayClick;
            View.CloseClicked += OnPlayClick;

            var androidInput = JellyServiceLocator.AndroidInput;
            // Without an Android input, only the popup's own buttons can close it.
            if (androidInput != null)
            {
                // Uses the flag's name as it stands; it is turned off only for as long as this
                // popup lives.
                androidInput.IsExitPopupEnbaled = false;
                androidInput.OnClosePopup -= OnBackPressed;
                androidInput.OnClosePopup += OnBackPressed;
            }
            Debugger.Log("Exit popup: leave the game? [Play] [Exit]");
        }

        protected override void Remove()
        {
            View.PlayClick -= OnPlayClick;
            View.ExitClick -= OnExitClick;
            View.CloseClicked -= OnPlayClick;

            var androidInput = JellyServiceLocator.AndroidInput;
            if (androidInput != null)
            {
                androidInput.OnClosePopup -= OnBackPressed;
                // Set back to true on every Remove, no matter what it was before Initialize.
                androidInput.IsExitPopupEnbaled = true;
            }
        }

        protected override void ClosePopupRequested()
        {
            OnPlayClick();
        }

        private bool OnBackPressed()
        {
            OnPlayClick();
            // Always returns true after starting to close the popup.
            return true;
        }

        private void OnPlayClick()
        {
            Debugger.Log("Exit popup: keep playing");
            CloseView(View);
        }

        private void OnExitClick()
        {
            Debugger.Log("Exit popup: leaving the game");
            CloseApplicationSignal.Dispatch();
        }
    }
}
