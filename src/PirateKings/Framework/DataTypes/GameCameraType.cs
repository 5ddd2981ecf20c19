namespace PirateKings.Framework.DataTypes
{
	/// <summary>
	/// The four cameras of the main scene: the world, the UI, the tk2d UI and the effects.
	/// </summary>
	public enum GameCameraType
	{
		World,
		Gui,
		TkGui,
		Fx
	}
}
