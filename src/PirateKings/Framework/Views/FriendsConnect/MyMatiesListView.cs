/*
 * Binds the generic virtual item list to my-maties data.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MyMatiesListView : VirtualItemList<MyMatiesViewData>
    {
    }
}
