using static PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Base of the data a popup is shown with: its name (set by the popup manager), the background
    /// behind it and what to do if it is already shown. The popup's mediator gets it injected.
    /// </summary>
    public abstract class PopupData
    {
        protected PopupData() : this(PopupExistsBehaviour.ShowNew, BackgroundType.PopupBackground)
        {
        }

        protected PopupData(PopupExistsBehaviour popupExistsBehaviour, BackgroundType requestedBackground)
        {
            PopupExistsBehaviour = popupExistsBehaviour;
            RequestedBackground = requestedBackground;
        }

        public PopupNamesType PopupName { get; private set; }

        public BackgroundType RequestedBackground { get; set; }

        public bool DontWaitForPreviousBackgroundHide { get; set; }

        /// <summary>Shown on the FX layer's background (over the game's effects).</summary>
        public bool IsFxPopup { get; set; }

        public PopupExistsBehaviour PopupExistsBehaviour { get; set; }

        public void SetPopupName(PopupNamesType popupName)
        {
            PopupName = popupName;
        }
    }
}
