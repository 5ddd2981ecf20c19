namespace PirateKings.GUI.MainMenu
{
	/// <summary>
	/// Which part of the side menu is showing.
	/// </summary>
	public enum MainMenuStateType
	{
		Closed,
		Open,
		// The state a closing side menu reports (the bucket swaps the avatar on it).
		SideMenu = Closed,
		SideMenuOpened,
		SettingsOpened,
		MyPirateAvatarsOpened,
		MapMenu,
	}
}
