namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// Text and pressed state of one of the wood bar's two toggle buttons.
    /// </summary>
    public class TopWoodBarButtonData
    {
        public string Text { get; set; }

        public bool IsPressed { get; set; }
    }
}
