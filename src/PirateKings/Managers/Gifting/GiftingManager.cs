/*
 * Tracks gifts for the gifting screens. It mirrors GiftDataManager's new-gift flag into
 * HasNewGifts and caches fetched gifts by id for TryGetGiftData and HasUnclaimedGifts. It also
 * builds the friend list marked with who already received a gift, and sends or claims gifts
 * through the client and the claim signal. GetAllFriends must run before SendGift for sent marks
 * to land on the cached friend list, and Dispose ends the new-gift subscription made after
 * injection.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using PirateKings.Framework.Signals.Gifting;
using PirateKings.Game.Events;
using PirateKings.Managers.Friends;
using PirateKings.Web_Service.ServerObjects.Responses;
using UniRx;
using Web_Service.ServerObjects.DataObjects;

#endregion

namespace PirateKings.Managers.Gifting
{
    /// <summary>
    /// This manager is responsible of :
    /// - Sending gifts to friends {SendGift()}
    /// - Claiming gifts {ClaimGift()}
    /// </summary>
    public class GiftingManager : IDisposable, IGiftingManager
    {
        [Inject] public GiftDataManager GiftDataManager { get; set; }
        [Inject] public CKMClient CkmClient { get; set; }
        [Inject] public ClaimGiftSignal ClaimSignal { get; set; }
        [Inject] public IGiftingEventBus GiftingEvents { get; set; }
        [Inject] public IFriendsManager FriendsManager { get; set; }

        public ReactiveProperty<bool> HasNewGifts { get; private set; }

        /// <summary>
        /// Scans the cached gifts on each read; before any successful GetUserGifts call the cache
        /// is empty and this is false.
        /// </summary>
        public bool HasUnclaimedGifts
        {
            get
            {
                var unclaimedCount = _giftIdToGiftDic.Values.Count(gift => !gift.IsClaimed);
                return unclaimedCount > 0;
            }
        }

        // This dictionary caches the gift data received from the remote server
        private IDictionary<string, GiftData> _giftIdToGiftDic = new Dictionary<string, GiftData>();

        private IList<GiftFriend> _giftFriends;
        private IDisposable _hasNewGiftsDisposable;

        public GiftingManager()
        {
            HasNewGifts = new ReactiveProperty<bool>(false);
        }

        [PostConstruct]
        public void OnPostConstuct()
        {
            // Subscribes to the service locator's GiftDataManager rather than the injected
            // property, and keeps the handle so Dispose can end the subscription.
            _hasNewGiftsDisposable = JellyServiceLocator.GiftDataManager.HasNewGifts.Subscribe(OnHasNewGifts);
        }

        private void OnHasNewGifts(bool hasNewGifts)
        {
            HasNewGifts.Value = hasNewGifts;
        }

        private IList<GiftFriend> CreateFriendsList()
        {
            var responseData = GiftDataManager.GetGiftDataResponse;
            // Without a gift-data response there is nothing to compare against, so an empty list
            // is returned and _giftFriends keeps its previous value.
            if (responseData == null) return new List<GiftFriend>();

            var friendsList = (ICollection<SimplePlayer>)FriendsManager.Friends;
            var alreadySentGiftTo = responseData.AlreadySentGiftTo;

            _giftFriends = new List<GiftFriend>(friendsList.Count);

            foreach (var friend in friendsList)
            {
                var isAlreadySentTo = false;

                // Compares each friend's SecretKey with every sent-to PlayerId by ordinal,
                // case-sensitive match. Example: friends A, B and C, with a gift already sent to
                // B, yield flags false, true and false.
                foreach (var sentTo in alreadySentGiftTo)
                    if (friend.SecretKey.Equals(sentTo.PlayerId, StringComparison.Ordinal))
                    {
                        isAlreadySentTo = true;
                        break;
                    }

                _giftFriends.Add(new GiftFriend(friend, isAlreadySentTo));
            }

            return _giftFriends;
        }

        public void SendGift(string giftId, IList<string> friendSecretKeys)
        {
            var sentTo = new List<GiftPlayer>();

            foreach (var secretKey in friendSecretKeys)
                sentTo.Add(new GiftPlayer {PlayerId = secretKey});


            // Only friends from the last GetAllFriends call are updated; before that call, none
            // are.
            foreach (var secretKey in friendSecretKeys)
                foreach (var giftFriend in _giftFriends ?? new List<GiftFriend>())
                {
                    if (secretKey.Equals(giftFriend.SecretKey, StringComparison.Ordinal))
                        giftFriend.IsAlreadySentTo = true;
                }

            // The local sent marks are set before the server answers, and the response is only
            // passed to analytics logging.
            CkmClient.SendGiftBox(giftId, sentTo, CreateSendGiftBoxCallback(giftId));
        }

        private Action<SendGiftBoxResponse> CreateSendGiftBoxCallback(string giftId)
        {
            return response =>
            {
                AnalyticsManager.LogGiftsSent(response, giftId);
            };
        }

        public void ClaimGift(string giftId)
        {
            ClaimSignal.Dispatch(giftId);
        }

        public bool TryGetGiftData(string giftId, out GiftData gift)
        {
            return _giftIdToGiftDic.TryGetValue(giftId, out gift);
        }


        public void GetUserGifts(Action<List<GiftData>> callback)
        {
            CkmClient.GetGifts(response =>
            {
                // An invalid response hands the callback an empty list and leaves the cache
                // untouched.
                if (response.IsValid)
                {
                    CreateCachedGiftsDictionary(response.Gifts);
                    callback.SafeInvoke(response.Gifts);
                }
                else
                {
                    callback.SafeInvoke(new List<GiftData>());
                }
            });
        }

        private void CreateCachedGiftsDictionary(List<GiftData> gifts)
        {
            // A null or empty list keeps the previous cache. Otherwise the cache is replaced, and
            // a repeated GiftId keeps the last gift with that id.
            if (gifts.IsNullOrEmpty()) return;

            // Clear Cache Dictionary
            _giftIdToGiftDic = new Dictionary<string, GiftData>();
            foreach (var gift in gifts)
                _giftIdToGiftDic[gift.GiftId] = gift;
        }


        public IList<GiftFriend> GetAllFriends()
        {
            var result = CreateFriendsList();
            return result;
        }

        public List<GiftBoxData> GetGiftBoxes()
        {
            // Returns null and requests the data when no response is cached yet, so callers must
            // handle null and ask again later.
            if (GiftDataManager.GetGiftDataResponse == null)
            {
                GiftDataManager.GetGiftData();
                return null;
            }
            return GiftDataManager.GetGiftDataResponse.GiftBoxes;
        }

        public void Dispose()
        {
            // Ends the subscription to the new-gift flag; HasNewGifts keeps its last value.
            _hasNewGiftsDisposable.Dispose();
        }
    }
}
