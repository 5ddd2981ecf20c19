namespace PirateKings.GUI.MainMenu
{
	/// <summary>
	/// Which part of the side menu is showing.
	/// </summary>
	public enum MainMenuStateType
	{
		Closed,
		Open,
		SideMenu,
		SideMenuOpened,
		SettingsOpened,
		MyPirateAvatarsOpened,
		MapMenu,
	}
}
