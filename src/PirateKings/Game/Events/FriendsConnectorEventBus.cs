/*
 * Carries button clicks from the friends-connect views to any listener. Each Report method raises
 * its matching event with the view data it was given, so views call Report and listeners subscribe
 * to the events. Only the subscriber lists are kept, and the calls may come in any order.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views.FriendsConnect;

namespace PirateKings.Game.Events
{
    public class FriendsConnectorEventBus : IFriendsConnectorEventBus
    {
        public event Action<MyMatiesViewData> MyMatiesListItemDeleteClicked;

        public event Action<MyMatiesViewData> RemovePlayerConfirmedClicked;

        public event Action<MatiesRequestViewData> RequestNayButtonClicked;

        public event Action<MatiesRequestViewData> RequestAyeButtonClicked;

        public void ReportMyMatiesListItemDeleteClicked(MyMatiesViewData data)
        {
            MyMatiesListItemDeleteClicked.SafeInvoke(data);
        }

        public void ReportRemovePlayerConfirmedClicked(MyMatiesViewData data)
        {
            RemovePlayerConfirmedClicked.SafeInvoke(data);
        }

        public void ReportRequestNayButtonClicked(MatiesRequestViewData data)
        {
            RequestNayButtonClicked.SafeInvoke(data);
        }

        public void ReportRequestAyeButtonClicked(MatiesRequestViewData data)
        {
            RequestAyeButtonClicked.SafeInvoke(data);
        }
    }
}
