/*
 * Mediator for the removal confirmation popup. A delete click on a list row arrives over the
 * friends connector bus; the mediator stores that row's data and shows the popup. Yes reports the
 * stored row back on the bus so the maties list can act on it. Yes, Cancel and Close all hide the
 * popup and clear the stored row.
 */
using MideRel;
using PirateKings.Framework.Views.FriendsConnect;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    /// <summary>
    /// Shows the removal confirmation when a matey's delete button is clicked and reports the confirmation on the
    /// friends connector bus; the popup hides itself after either answer.
    /// </summary>
    public class RemoveFriendPopupMediator : Mediator
    {
        [Inject]
        public RemoveFriendPopupView View { get; set; }

        /// <summary>
        /// The row waiting for confirmation, or null while the popup is hidden.
        /// </summary>
        private MyMatiesViewData _friend;

        public override void OnRegister()
        {
            base.OnRegister();
            View.YesButtonClicked += OnYes;
            View.CancelButtonClicked += Hide;
            View.CloseClicked += Hide;
            JellyServiceLocator.FriendsConnectorEventBus.MyMatiesListItemDeleteClicked += Show;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.YesButtonClicked -= OnYes;
            View.CancelButtonClicked -= Hide;
            View.CloseClicked -= Hide;
            JellyServiceLocator.FriendsConnectorEventBus.MyMatiesListItemDeleteClicked -= Show;
        }

        private void Show(MyMatiesViewData friend)
        {
            // A second delete click while the popup is open replaces the stored row, so Yes acts
            // on the latest one.
            _friend = friend;
            View.gameObject.SetActive(true);
            View.InitializeView(friend);
            Debugger.Log("[Maties] Are you sure you want to remove " + friend.SimplePlayer.Name + " from your maties list?");
        }

        private void OnYes()
        {
            // Copied before Hide clears the field, so the report still has the row. A Yes with no
            // stored row reports nothing.
            var friend = _friend;
            Hide();
            if (friend != null)
            {
                JellyServiceLocator.FriendsConnectorEventBus.ReportRemovePlayerConfirmedClicked(friend);
            }
        }

        private void Hide()
        {
            _friend = null;
            View.gameObject.SetActive(false);
        }
    }
}
