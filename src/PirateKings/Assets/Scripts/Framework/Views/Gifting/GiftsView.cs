using PirateKings.Assets.Framework.Views.Abstract;

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    /// <summary>
    /// The gifts panel under the top wood bar: sending gift boxes on the left, claiming received gifts on the right.
    /// </summary>
    public class GiftsView : AbstractWoodBarDoableView
    {
        public override string LeftButtonText { get { return "SEND"; } }
        public override string RightButtonText { get { return "CLAIM"; } }
    }
}
