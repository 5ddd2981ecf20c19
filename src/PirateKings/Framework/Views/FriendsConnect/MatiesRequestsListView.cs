/*
 * Binds the generic virtual item list to friend request row data.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MatiesRequestsListView : VirtualItemList<MatiesRequestViewData>
    {
        
    }
}
