/*
 * Binds the generic virtual list row view to my-maties data.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using PirateKings.Assets.Scripts.GUI.VirtualItemList;


    public class MyMatiesListRowView : VirtualListItemRowView<MyMatiesViewData>
    {
    }
}
