/*
 * Fills the out-of-cash theft popup from its news item and closes it. Initialize subscribes to the
 * close button and passes the thief's name and the stolen amount to the view; Remove unsubscribes.
 * A close click and a close request both end in CloseView.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;

namespace PirateKings.Assets.Scripts.Popups
{
    /// <summary>
    /// Fills the out-of-cash theft popup from the theft news and closes it on its close button.
    /// </summary>
    public class OutOfCashTheftPopupMediator : BasePopupMediator<OutOfCashTheftPopupData>
    {
        [Inject]
        public OutOfCashTheftPopupView View { get; set; }

        protected override void Initialize()
        {
            View.CloseClicked += OnCloseClicked;

            NewsItem theft = PopupData.Theft;
            // A missing theft or thief gives an empty name instead of an exception.
            string thief = theft != null && theft.ByWhom != null ? theft.ByWhom.Name : string.Empty;
            // A missing theft or steal data shows 0 stolen.
            int stolen = theft != null && theft.StealData != null ? theft.StealData.StolenAmount : 0;
            View.SetTheft(thief, stolen);
        }

        protected override void Remove()
        {
            View.CloseClicked -= OnCloseClicked;
        }

        protected override void ClosePopupRequested()
        {
            OnCloseClicked();
        }

        private void OnCloseClicked()
        {
            CloseView(View);
        }
    }
}
