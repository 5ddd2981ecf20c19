/*
 * Virtual item list holding the friends who can receive a shield.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;

namespace PirateKings.GUI.SendShield
{
    public class SendShieldFriendsList : VirtualItemList<ShieldGiftFriend>
    {
    }
}
