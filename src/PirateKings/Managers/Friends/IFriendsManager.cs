/*
 * Friends manager covering loading, lookup by code, sending, approving and declining requests,
 * removal, and the share link and code. Friends are looked up and removed by secret key.
 * HasNewFriendRequests is a UniRx ReactiveProperty, so UI can subscribe to it instead of polling.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace PirateKings.Managers.Friends
{
    public interface IFriendsManager
    {
        void LoadFriends();
        ReactiveProperty<bool> HasNewFriendRequests { get; }
        ICollection<SimplePlayer> Friends { get; }
        int FriendsCount { get; }
        void SendFriendRequest(SimplePlayer invitedPlayer);
        void GetPlayerByCode(string code, Action<SimplePlayer> callback);

        void RemoveFriend(string secretKey);

        void DeclineFriendRequest(string secretKey);

        void ApproveFriendRequest(SimplePlayer secretKey);

        void GetFriendRequests(Action<ICollection<FriendRequest>> callback);

        void GetShareLink(Action<string> callback);

        string ShareCode { get; }

        SimplePlayer GetFriendBySecretKey(string secretKey);
    }
}
