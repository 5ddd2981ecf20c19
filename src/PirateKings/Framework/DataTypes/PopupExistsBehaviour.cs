namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// What a show request does when a popup of the same name is already on screen.
    /// </summary>
    public enum PopupExistsBehaviour
    {
        ShowNew,
        DoNothing,
        DontShowNew,
    }
}
