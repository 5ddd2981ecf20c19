/*
 * Mediator of the popup that confirms disconnecting from Facebook. It hooks the view's disconnect
 * and close events in OnRegister and unhooks them in OnRemove. Closing only closes the view;
 * confirming closes the view first, logs an analytics status change and then asks GUIManager to
 * log out.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    /// <summary>
    /// Asks before disconnecting from Facebook; on confirmation the game logs out of Facebook.
    /// </summary>
    public class FacebookDisconnectPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public FacebookDisconnectPopupView View { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            View.DisconnectClicked += OnDisconnectClicked;
            // CloseClicked goes straight to ClosePopupRequested, so the close button and a close
            // request from the popup base take the same path.
            View.CloseClicked += ClosePopupRequested;
            Debugger.Log("[Facebook] Disconnect from Facebook?");
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.DisconnectClicked -= OnDisconnectClicked;
            View.CloseClicked -= ClosePopupRequested;
        }

        protected override void ClosePopupRequested()
        {
            CloseView(View);
        }

        private void OnDisconnectClicked()
        {
            CloseView(View);
            Debugger.Log("[Facebook] Disconnecting from Facebook");
            AnalyticsManager.LogFacebookStatusChangedEvent(false, false, true, false);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.LogOutFacebook();
        }
    }
}
