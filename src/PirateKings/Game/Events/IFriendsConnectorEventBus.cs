/*
 * Each of the four events pairs with a Report method of the same name and payload type, so a view
 * can pass on the clicked my-maties or request item for a delete, removal confirmation, nay or aye
 * click.
 */
using PirateKings.Framework.Views.FriendsConnect;
using System;

namespace PirateKings.Game.Events
{
    public interface IFriendsConnectorEventBus
    {
        event Action<MyMatiesViewData> MyMatiesListItemDeleteClicked;
        event Action<MyMatiesViewData> RemovePlayerConfirmedClicked;
        event Action<MatiesRequestViewData> RequestNayButtonClicked;
        event Action<MatiesRequestViewData> RequestAyeButtonClicked;

        void ReportMyMatiesListItemDeleteClicked(MyMatiesViewData data);

        void ReportRemovePlayerConfirmedClicked(MyMatiesViewData data);

        void ReportRequestNayButtonClicked(MatiesRequestViewData data);

        void ReportRequestAyeButtonClicked(MatiesRequestViewData data);
    }
}
