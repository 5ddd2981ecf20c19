/*
 * Action popup with no members of its own; all of its behavior comes from AbstractActionPopup.
 */
namespace PirateKings.Assets.Scripts.GUI.Popups
{
    public class FriendRequestSentPopup : AbstractActionPopup
    {
    }
}
