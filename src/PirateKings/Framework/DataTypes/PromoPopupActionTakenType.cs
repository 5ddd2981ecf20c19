namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// How a promo popup ended: its action button, its close button, or a granted friends permission.
    /// </summary>
    public enum PromoPopupActionTakenType
    {
        PopUp,
        Close,
        FriendPermissionsGranted,
    }
}
