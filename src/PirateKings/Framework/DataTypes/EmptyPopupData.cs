using static PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Data of a popup that needs nothing but its name and background.
    /// </summary>
    public class EmptyPopupData : PopupData
    {
        public EmptyPopupData()
        {
        }

        public EmptyPopupData(PopupExistsBehaviour popupExistsBehaviour, BackgroundType requestedBackground)
            : base(popupExistsBehaviour, requestedBackground)
        {
        }
    }
}
