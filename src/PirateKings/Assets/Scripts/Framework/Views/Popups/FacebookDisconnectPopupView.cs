/*
 * A popup with two buttons: cancel closes it through the base CloseClicked event, and disconnect
 * raises DisconnectClicked.
 */
using PirateKings.Framework.Views;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class FacebookDisconnectPopupView : BasePopupView
    {
        #region events

        public event System.Action DisconnectClicked;

        #endregion

        #region public methods

        public void CancelButtonClicked()
        {
            ReportCloseClicked();
        }

        public void DisconnectButtonClicked()
        {
            DisconnectClicked.SafeInvoke();
        }
        #endregion
     }
}
