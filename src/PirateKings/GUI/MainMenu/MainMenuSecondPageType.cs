namespace PirateKings.GUI.MainMenu
{
    /// <summary>
    /// The page shown on the side menu's second panel.
    /// </summary>
    public enum MainMenuSecondPageType
    {
        Closed,
        Settings,
        MyPirateAvatars,
    }
}
