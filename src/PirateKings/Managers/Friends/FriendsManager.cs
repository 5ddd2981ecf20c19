/*
 * Keeps the player's friends list and friend requests in step with the server, keyed by each
 * player's secret key. LoadFriends sends the timestamp of the locally saved friends collection.
 * OnFriendsDataReceived then replaces the list and saves it to the cache, falls back to the cached
 * list, or retries while the server reports a transaction in progress. Removing or approving a
 * friend changes the local list and cache at once, without waiting for the server reply. Every
 * server response can update HasNewFriendRequests through HandleGenericResponse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using Newtonsoft.Json;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.Services;
using PirateKings.Web_Service.ServerObjects.Responses;
using UniRx;
using UnityEngine;

namespace PirateKings.Managers.Friends 
{
  public class FriendsManager : IFriendsManager
  {
    [Inject] public CKMClient CkmClient { get; set; }
    [Inject] public ICoroutineService CoroutineService { get; set; }
    
    public string ShareCode => LoginResponseContainer.LoginResponse.ShortCode;
    public ReactiveProperty<bool> HasNewFriendRequests { get; private set; }
    public ICollection<SimplePlayer> Friends => _friendsDictionary.Values;
    public int FriendsCount => _friendsDictionary.Values.Count;
    
    /// <summary>
    /// Both dictionaries are keyed by secret key, so a duplicate key in any Add below throws.
    /// </summary>
    private Dictionary<string, SimplePlayer> _friendsDictionary;
    private Dictionary<string, FriendRequest> _friendRequestDictionary;
    
    /// <summary>
    /// _friendsDataTimestamp is sent with each friends request and written into the cache;
    /// _retryCounter is the delay in seconds before the next retry.
    /// </summary>
    private long _friendsDataTimestamp;
    private int _retryCounter;

    public FriendsManager() {
      HasNewFriendRequests = new BoolReactiveProperty(false);
      _friendRequestDictionary = new Dictionary<string, FriendRequest>();
      _friendsDictionary = new Dictionary<string, SimplePlayer>();
    }
    
    /// <summary>
    /// Subscribes to every server response, so the friend-request flag follows the player state the
    /// server sends back.
    /// </summary>
    [PostConstruct]
    public void OnPostConstuct()
    {
      CkmClient.OnServerResponse += HandleGenericResponse;
    }

    public void LoadFriends() {
      // With no cached collection the timestamp stays 0 and the request carries 0; the list is
      // cleared first, so no stale entries survive a reload.
      _friendsDataTimestamp = 0;
      _friendsDictionary.Clear();
      
      FriendsCollection localCache = SaveManager.FriendsCollection;
      if (localCache != null) {
        _friendsDataTimestamp = localCache.TimeStamp;
      }
      
      CkmClient.GetFriends(_friendsDataTimestamp, OnFriendsDataReceived);
    }

    public SimplePlayer GetFriendBySecretKey(string secretKey) {
      _friendsDictionary.TryGetValue(secretKey, out var friend);
      return friend;
    }

    public void SendFriendRequest(SimplePlayer invitedPlayer) {
      CkmClient.SendFriendRequest(invitedPlayer.SecretKey);
    }

    public void GetPlayerByCode(string code, System.Action<SimplePlayer> callback) {
      CkmClient.GetPlayerByCode(code, response => {
        callback.SafeInvoke(response.IsValid ? response.InvitedPlayer : null);
      });
    }

    public void RemoveFriend(string secretKey) {
      AnalyticsManager.RemovedMatieSecretkey = secretKey;
      CkmClient.RemoveFriend(secretKey, response => {
        if (response.IsValid) {
          AnalyticsManager.LogMateyRemoved();
        }
      });
      // The local removal and cache save happen immediately; the server reply only decides whether
      // analytics logs the removal.
      _friendsDictionary.Remove(secretKey);
      SaveFriendsToCache();
    }

    public void DeclineFriendRequest(string secretKey) {
      AnalyticsManager.DeclinedMatieSecretKey = secretKey;
      CkmClient.DeclineFriendRequest(secretKey, response => {
        if (response.IsValid) {
          AnalyticsManager.LogMatiesDeclined();
        }
      });
    }

    public void ApproveFriendRequest(SimplePlayer player) {
      AnalyticsManager.ApprovedMatieSecretKey = player.SecretKey;
      CkmClient.ApproveFriendRequest(player.SecretKey, response => {
        if (response.IsValid) {
          AnalyticsManager.LogMatiesApproved();
        }
      });
      
      // The player is added locally before the server confirms, and Add throws if that secret key
      // is already a friend.
      _friendsDictionary.Add(player.SecretKey, player);
      SaveFriendsToCache();
    }

    public void GetFriendRequests(System.Action<ICollection<FriendRequest>> callback) {
      CkmClient.GetFriendRequests(response => {
        if(response.IsValid) {
          SetFriendRequests(callback, response);
        } else {
          // A failed request yields an empty list rather than null, and the stored requests are
          // left as they were.
          callback.SafeInvoke(new List<FriendRequest>());
        }
      });
    }

    public void GetShareLink(System.Action<string> callback) {
      CkmClient.GetPlayerShareLink(GetPlayerShareLinkRequest.ShareLinkType.FriendInvite, response =>
      {
        if(response.IsValid) {
          callback.SafeInvoke(response.ShareUrl);
        } else {
          callback.SafeInvoke(null);
        }
      });
    }

    //*******PRIVATE METHODS********//
    private void SetFriendRequests(System.Action<ICollection<FriendRequest>> callback, GetFriendRequestsResponse response) {
      // The stored requests are rebuilt from scratch, keyed by the requesting player's secret key.
      _friendRequestDictionary.Clear();
      foreach (FriendRequest friendRequest in response.FriendRequests) {
        _friendRequestDictionary.Add(friendRequest.Friend.SecretKey, friendRequest);
      }
      
      callback.SafeInvoke(response.FriendRequests);
    }

    private void OnFriendsDataReceived(GetFriendsResponse response) {
      switch (response.Status) {
        case GetFriendsResponse.StatusType.OK:
          // Only an OK status advances the timestamp and rewrites the cache; every final status
          // resets the retry delay.
          _friendsDataTimestamp = response.LastTimeStamp;
          ICollection<SimplePlayer> friends = response.Friends;
          SetFriendsData(friends);
          SaveFriendsToCache();
          _retryCounter = 0;
          break;
        case GetFriendsResponse.StatusType.Error:
        case GetFriendsResponse.StatusType.Up2Date:
          // An error and an up-to-date answer both fall back to the cached list; with no cache,
          // the list stays as LoadFriends left it, empty.
          TrySetFriendsDataFromCache();
          _retryCounter = 0;
          break;
        case GetFriendsResponse.StatusType.InTransaction:
          // Retries while the server is mid-transaction, waiting _retryCounter seconds each time;
          // three such replies in a row wait 0, 1 and 2 seconds.
          CoroutineService.StartCoroutine(RetryGetFriends());
          break;
        default:
          throw new System.ArgumentOutOfRangeException();
      }
    }

    private void HandleGenericResponse(BaseServerResponse response) {
      // A response without player state leaves the flag unchanged.
      if (response.PlayerState != null)
      {
        HasNewFriendRequests.Value = response.PlayerState.HasNewFriendRequest;
      }
    }

    private void TrySetFriendsDataFromCache() {
      FriendsCollection localCache = SaveManager.FriendsCollection;
      if (localCache != null) {
        SetFriendsData(localCache.Friends);
      }
    }
    
    IEnumerator RetryGetFriends() {
      yield return new WaitForSeconds(_retryCounter);
      _retryCounter++;
      CkmClient.GetFriends(_friendsDataTimestamp, OnFriendsDataReceived);
    }

    void SetFriendsData(ICollection<SimplePlayer> friends) {
      _friendsDictionary.Clear();
      foreach (SimplePlayer friend in friends) {
        _friendsDictionary.Add(friend.SecretKey, friend);
      }
      
      AnalyticsManager.LogFriendsData();
    }

    void SaveFriendsToCache() {
      // The cache holds an array snapshot of the current friends plus the last server timestamp,
      // so a later LoadFriends can send that timestamp.
      var localCache = new FriendsCollection
      {
        Friends = Friends.ToArray(),
        TimeStamp = _friendsDataTimestamp
      };
      
      SaveManager.FriendsCollection = localCache;
    }
  }

  public class FriendRequest 
  {
    public SimplePlayer Friend;
    public bool IsNew;
    public long CreatedDate;
  }

  public class FriendsCollection 
  {
    /// <summary>
    /// The JSON property names fix the keys this cache is serialized under, so renaming the fields
    /// does not change the stored data.
    /// </summary>
    [JsonProperty(PropertyName = "Friends")] public SimplePlayer[] Friends;
    [JsonProperty(PropertyName = "TimeStamp")] public long TimeStamp;
  }
}
