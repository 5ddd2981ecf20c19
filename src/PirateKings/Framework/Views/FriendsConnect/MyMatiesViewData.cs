/*
 * Wraps a SimplePlayer for the my-maties list and supplies the name order used to sort that list.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using System.Collections.Generic;


    public class MyMatiesViewData
    {
        public MyMatiesViewData(SimplePlayer simplePlayer)
        {
            SimplePlayer = simplePlayer;
        }


        public SimplePlayer SimplePlayer { get; private set; }



        public class MyMatiesViewDataComparer : IComparer<MyMatiesViewData>
        {
            /// <summary>
            /// Null items sort after non-null ones. Names compare by ordinal value ignoring case,
            /// e.g. "alice" comes before "Bob".
            /// </summary>
            public int Compare(MyMatiesViewData left, MyMatiesViewData right)
            {
                if (left  == null)
                {
                    return 1;
                }

                if (right == null)
                {
                    return -1;
                }

                return string.Compare(left.SimplePlayer.Name, right.SimplePlayer.Name, System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
