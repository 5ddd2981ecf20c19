namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// The cameras of the main scene that callers name: the world, the UI and the tk2d UI.
    /// </summary>
    public enum GameCameraType
    {
        World,
        Gui,
        TkGui
    }
}
