using PirateKings.Framework.Views;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    /// <summary>
    /// Tells the player there is no free chest video to watch now (none loaded or today's videos are
    /// used up); its button closes it.
    /// </summary>
    public class NoFreeChestVideoPopupView : BasePopupView
    {
        protected override void Start()
        {
            base.Start();
            Debugger.Log("No free chest video right now. Come back later!");
            ReportPopupShown();
        }

        /// <summary>
        /// Wired to the OK and close buttons.
        /// </summary>
        public void OnCloseClick()
        {
            ReportCloseClicked();
        }
    }
}
