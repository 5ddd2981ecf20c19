namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Data of the popup explaining a failed buy: the theft (from the news) that took the cash.
    /// </summary>
    public class OutOfCashTheftPopupData : PopupData
    {
        public OutOfCashTheftPopupData(NewsItem theft)
        {
            Theft = theft;
        }

        public NewsItem Theft { get; private set; }
    }
}
