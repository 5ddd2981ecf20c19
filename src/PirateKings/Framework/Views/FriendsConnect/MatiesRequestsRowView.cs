/*
 * Binds the generic virtual list row view to friend request data.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using UnityEngine;


namespace PirateKings.Framework.Views.FriendsConnect
{
    using Vector2 = UnityEngine.Vector2;

    public class MatiesRequestsRowView : VirtualListItemRowView<MatiesRequestViewData> { }
}
