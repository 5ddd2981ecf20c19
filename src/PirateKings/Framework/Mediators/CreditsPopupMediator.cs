/*
 * Runs the credits popup. Initialize subscribes to the close and studio-link events, removing each
 * handler first so a repeated Initialize never doubles them. It then shows the build version from
 * the master configuration and the login response's key. Remove unsubscribes, and both a close
 * click and a close request close the view.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using PirateKingsConfigurationEditor;

namespace PirateKings.Framework.Mediators
{
    /// <summary>
    /// The credits popup: shows the game version and the player's key, opens the studio page and
    /// closes on the close button or a close request.
    /// </summary>
    public class CreditsPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public CreditsPopupView View { get; set; }

        protected override void Initialize()
        {
            View.CloseClick -= OnCloseClick;
            View.CloseClick += OnCloseClick;
            // Uses the view's event name as it stands; the handler opens the studio page through
            // ExternalLinkManager.
            View.JaldeLiaLinkClicked -= OnStudioLinkClicked;
            View.JaldeLiaLinkClicked += OnStudioLinkClicked;

            var version = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersion;
            View.SetGameVersion(version);
            var loginResponse = LoginResponseContainer.LoginResponse;
            // Before any login response exists, the key shown is empty.
            var key = loginResponse != null ? loginResponse.Key : string.Empty;
            View.SetPlayerSecretKey(key);
            Debugger.Log("Credits: version " + version);
        }

        protected override void Remove()
        {
            View.CloseClick -= OnCloseClick;
            View.JaldeLiaLinkClicked -= OnStudioLinkClicked;
        }

        protected override void ClosePopupRequested()
        {
            OnCloseClick();
        }

        private void OnStudioLinkClicked()
        {
            ExternalLinkManager.OpenStudioPage();
        }

        private void OnCloseClick()
        {
            CloseView(View);
        }
    }
}
