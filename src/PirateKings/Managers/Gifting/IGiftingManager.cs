/*
 * Sends a gift to a list of friend ids, claims a gift by id and fetches gifts through a callback.
 * TryGetGiftData follows the try pattern, and HasNewGifts is a UniRx ReactiveProperty for
 * subscribers.
 */
using System.Collections.Generic;
using UniRx;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Managers.Gifting
{
    using System;

    public interface IGiftingManager
    {
        ReactiveProperty<bool> HasNewGifts { get; }

        bool HasUnclaimedGifts { get; }

        void SendGift(string giftId, IList<string> friendIds);

        void ClaimGift(string giftId);

        void GetUserGifts(Action<List<GiftData>> callback);

        bool TryGetGiftData(string giftId, out GiftData gift);

        IList<GiftFriend> GetAllFriends();

        List<GiftBoxData> GetGiftBoxes();
    }
}
