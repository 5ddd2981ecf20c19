namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Names of the popups the popup manager can show; each names a prefab of the popup layer.
    /// </summary>
    public enum PopupNamesType
    {
        AutoSpinTutorial,
        AvatarEnterName,
        BuyFasterMiners,
        Credits,
        ExitApplication,
        FacebookDisconnect,
        IncentiveChestPopup,
        InviteMaties,
        NoFreeChestVideo,
        OutOfCashTheft,
        PowerupsStore,
        Promo,
        SendFourthShield,
        Statistics,
        WactchVideo,
    }
}
