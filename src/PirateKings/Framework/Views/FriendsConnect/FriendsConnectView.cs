/*
 * Specialises the wood bar doable view with fixed MATIES and REQUESTS button labels, which the
 * base Awake reads once, and adds a settable OpeningSource string.
 */
using PirateKings.Assets.Framework.Views.Abstract;
using PirateKings.Managers.Friends;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class FriendsConnectView : AbstractWoodBarDoableView
    {
        public FriendsConnectView()
        {

        }

        public string OpeningSource { get; set; }

        public override string LeftButtonText { get { return "MATIES"; } }
        public override string RightButtonText { get { return "REQUESTS"; } }
    }
}
