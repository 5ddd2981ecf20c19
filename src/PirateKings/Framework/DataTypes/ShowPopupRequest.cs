namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Payload of ShowPopupSignal: which popup to show and the data it is shown with.
    /// </summary>
    public class ShowPopupRequest
    {
        public ShowPopupRequest(PopupNamesType popupName, PopupData popupData)
        {
            PopupName = popupName;
            PopupData = popupData;
        }

        public PopupNamesType PopupName { get; private set; }

        public PopupData PopupData { get; private set; }
    }
}
