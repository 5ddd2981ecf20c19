namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// Where the top wood bar is in its open/close cycle.
    /// </summary>
    public enum TopWoodBarViewState
    {
        Closed,
        Opening,
        Open,
        Closing,
    }
}
