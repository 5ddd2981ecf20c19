/*
 * Row container of the virtual list, typed for shield-gift friends.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;

namespace PirateKings.GUI.SendShield
{
    public class SendShieldFriendListItemRowView : VirtualListItemRowView<ShieldGiftFriend>
    {
    }
}
