namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// The two contents of a wood bar panel, chosen by its left and right buttons.
    /// </summary>
    public enum WoodBarDoableViewType
    {
        Left,
        Right,
    }
}
