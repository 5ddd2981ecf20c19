namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// The kind of a navigation icon sent by the server.
    /// </summary>
    public enum NavigationIconType
    {
        None = 0,
        PromoPopup,
    }
}
