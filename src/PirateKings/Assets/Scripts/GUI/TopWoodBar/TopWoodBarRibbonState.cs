namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// Which icon the wood bar's ribbon button shows.
    /// </summary>
    public enum TopWoodBarRibbonState
    {
        Close,
        Down,
    }
}
