namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// The gift a promotional popup grants. The server may send other numeric values.
    /// </summary>
    public enum PromotionalPopupGiftType
    {
        None = 0,
    }
}
