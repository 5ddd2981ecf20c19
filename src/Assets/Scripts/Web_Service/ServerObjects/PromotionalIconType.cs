namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// The icon a promotional navigation button shows.
    /// </summary>
    public enum PromotionalIconType
    {
        Empty,
        Image,
        SpecialOffer,
        CashStore,
        SpinStore,
    }
}
