namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// The backdrop behind a promotional popup.
    /// </summary>
    public enum PromotionalBackgroundType
    {
        Black,
        Gray,
        Transparent,
    }
}
