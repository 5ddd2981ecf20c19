namespace PirateKings.GUI.MainMenu
{
    /// <summary>
    /// Which part of the side menu is showing.
    /// </summary>
    public enum MainMenuStateType
    {
        Closed,
        Open,
        // The state a closing side menu reports (the bucket swaps the avatar on it, the free chest
        // button's no-video popup waits for it).
        SideMenu = Closed,
        MapMenu = Closed,
        SideMenuOpened,
        SettingsOpened,
        MyPirateAvatarsOpened,
    }
}
