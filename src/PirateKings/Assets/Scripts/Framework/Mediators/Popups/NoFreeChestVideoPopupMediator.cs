/*
 * Mediator that closes its popup view through OnCloseClicked, either on the view's close click or
 * on a close request from the popup base.
 */
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    /// <summary>
    /// Closes the no-free-chest-video popup on its button or a close request.
    /// </summary>
    public class NoFreeChestVideoPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public NoFreeChestVideoPopupView View { get; set; }

        protected override void Initialize()
        {
            // Removing the handler before adding it keeps a single subscription even if Initialize
            // runs more than once.
            View.CloseClicked -= OnCloseClicked;
            View.CloseClicked += OnCloseClicked;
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
