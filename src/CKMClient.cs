/*
 * Sends game requests to the server and routes the replies back into client state. Most request
 * methods build a request object from the stored SecretKey, SessionToken and BusinessToken plus
 * their own arguments, serialize it to ASCII JSON bytes, and pass it with an endpoint path and a
 * filtered callback list to ServerCommunicator.WebServiceCall; the returned coroutine is then
 * started on CoroutineService. Internal handlers appear in each callback list next to the caller's
 * callback, and most of them end in RaiseResponse, which caches the latest player and island state
 * and the cache index and raises the public events. A login whose response has no errors stores
 * the tokens that later requests carry, so Login has to complete first. Initialize must run after
 * injection so that timeout, out-of-sync and connection-failure events are forwarded, and Dispose
 * clears the subscribers.
 */
using System.Text;
using UnityEngine;
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using Newtonsoft.Json;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Web_Service.ServerObjects.Responses;
using PirateKings.Web_Service.ServerObjects.Requests;
using PirateKings.Framework.Services;
using Assets.Scripts.Web_Service;
using Web_Service.ServerObjects.DataObjects;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using SendFriendInviteRequest = Web_Service.ServerObjects.Requests.SendFriendInviteRequest;
using ClaimGiftRequest = PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.ClaimGiftRequest;
using ClaimGiftResponse = PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ClaimGiftResponse;
using GetGiftDataRequest = Web_Service.ServerObjects.Requests.GetGiftDataRequest;
using GetGiftsResponse = Web_Service.ServerObjects.Responses.GetGiftsResponse;
using RemovePlayerRequest = PirateKings.Web_Service.ServerObjects.Requests.RemovePlayerRequest;
using SendFourthShieldRequest = PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SendFourthShieldRequest;


/// <summary>
/// Use this class to communicate with PirateKings servers.
/// The class is responsible for checking parameters
/// And sending them to the server using the basic ServerCommunicator
/// The class uses the constant argument object to communicate
/// </summary>
public class CKMClient : IDisposable
{
	#region INNER TYPES

	public const int MAX_TIMEOUT_RETRIES = 2;
	public const float REQUEST_TIMEOUT = 5f;
	/// <summary>
	/// RETRY_MIN_DELAY is passed as the delay argument of the delayed call in GetPremiumItemInfo.
	/// </summary>
	public const float RETRY_MIN_DELAY = 1.5f;


	#endregion //INNER TYPES

	#region EVENTS

	public event Action OnServerChange;
	public event Action OnOutOfSync;
	/// <summary>
	/// Raised by RaiseResponse for every non-null response, connection failures included, after the
	/// cached player and island images have been updated.
	/// </summary>
	public event Action<BaseServerResponse> OnServerResponse;
	public event Action OnCompleteConnectionFailure;
	/// <summary>
	/// Raised only when a response that is not a connection failure carries a player state;
	/// OnPlayerIslandChanged follows the same rule for an island.
	/// </summary>
	public event Action<Player> OnPlayerStateChanged;
	public event Action<PlayerIsland> OnPlayerIslandChanged;
	/// <summary>
	/// Raised only by OnFinishIslandResponseHandler, which passes the response island and
	/// LatestWheelEconomy; the economy keeps its earlier value when the finish response carries
	/// none.
	/// </summary>
	public event Action<PlayerIsland, WheelEconomy> OnPlayerIslandLevelChanged;
	/// <summary>
	/// Together with OnOutOfSync and OnCompleteConnectionFailure, this only relays the
	/// ServerCommunicator event of the same name, and only after Initialize has subscribed to it.
	/// </summary>
	public event Action OnTimeout;
	#endregion EVENTS

	#region CONSTANTS & MEMBERS

	/// <summary>
	/// Reads the communicator's own flag, so it reflects the requests of every user of that shared
	/// communicator.
	/// </summary>
	public bool IsCallingWebService { get { return ServerCommunicator.IsCallingWebService; } }

	/// <summary>
	/// Set by injection; each request method dereferences it, so it must be assigned before the
	/// first call.
	/// </summary>
	[Inject]
    public ICoroutineService CoroutineService { get; set; }

	/// <summary>
	/// Also set by injection; Initialize subscribes to its events, and every request goes through
	/// it.
	/// </summary>
	[Inject]
    public ServerCommunicator ServerCommunicator { get; set; }

	/// <summary>
	/// SecretKey, SessionToken and BusinessToken are assigned only in OnLoginResponseHandler when
	/// the login response reports no errors; until then they are null and are sent as null in each
	/// request.
	/// </summary>
	public string SecretKey { get; private set; }
	public string SessionToken { get; private set; }
	public string BusinessToken { get; private set; }

	/// <summary>
	/// Replaced by RaiseResponse whenever a response that is not a connection failure carries a
	/// player state or an island.
	/// </summary>
	public Player LatestPlayerImage { get; private set; }
	public PlayerIsland LatestPlayerIslandImage { get; private set; }

	/// <summary>
	/// Latest received wheel economy parameters from server.
	/// </summary>
	public WheelEconomy LatestWheelEconomy { get; private set; }

	/// <summary>
	/// Holds the cacheIndex received from server in login and other calls.
	/// </summary>
	private int _storedCacheIndex = -1;

	private bool _isInit = false;

	#endregion CONSTANTS & MEMBERS

	#region INITIALISATION

	/// <summary>
	/// Must run once after injection; calling it twice adds each handler twice, so each
	/// communicator event is then relayed twice.
	/// </summary>
	public void Initialize()
	{
		ServerCommunicator.OnTimeout += OnTimeoutCalled;
		ServerCommunicator.OnCompleteConnectionFailure += OnCompleteConnectionFailureCalled;
		ServerCommunicator.OnOutOfSync += OnOutOfSyncCalled;
	}

	#endregion

	#region GENERAL

    /// <summary>
    /// Maps the Unity runtime platform to the platform sent on login and with attribution data.
    /// Editors defer to GetEditorPlatformType, the web players, the Windows player and WebGL report
    /// Facebook, and any other platform reports Unknown.
    /// </summary>
    private LoginRequest.PlatformType CalculatePlatformType()
	{
	    switch (Application.platform)
	        {
	            case RuntimePlatform.Android:
	                return LoginRequest.PlatformType.Android;
	            case RuntimePlatform.IPhonePlayer:
	                return LoginRequest.PlatformType.IPhonePlayer;
	            case RuntimePlatform.WindowsEditor:
	            case RuntimePlatform.OSXEditor:
		                LoginRequest.PlatformType editorPlatformType = GetEditorPlatformType();
	                return editorPlatformType;
		            case RuntimePlatform.OSXWebPlayer:
		            case RuntimePlatform.WindowsWebPlayer:
		        case RuntimePlatform.WindowsPlayer://only when there is a facebook plugin for windows
                case RuntimePlatform.WebGLPlayer:
	                return LoginRequest.PlatformType.Facebook;
            default:
                return LoginRequest.PlatformType.Unknown;
        }
    }

    /// <summary>
    /// Returns Unknown, so editor sessions log in as an unknown platform; change the editor mapping
    /// here.
    /// </summary>
    private LoginRequest.PlatformType GetEditorPlatformType()
	{
        return LoginRequest.PlatformType.Unknown;
	}

    /// <summary>
    /// The callback list is GenericResponseHandler followed by the caller's callback, and a null
    /// callback is dropped by GenerateCallbacksList. No extra integer argument is passed here,
    /// unlike Login and SpinWheel.
    /// </summary>
    public void SetAttributionData(int gameVersion, string appsFlyerId, string rawAttributionData,
	    Action<SetAttributionDataResponse> callback = null)
	{
		string url = "v3.3/change/attributiondata";
		var platformType = CalculatePlatformType();
		var request = new SetAttributionDataRequest(SecretKey, SessionToken, BusinessToken, appsFlyerId, rawAttributionData, gameVersion, platformType);
		var data = SerializeRequest(request);
		var callbacks = GenerateCallbacksList<SetAttributionDataResponse>(GenericResponseHandler, callback);
		var call = ServerCommunicator.WebServiceCall(url,	data, callbacks);
		CoroutineService.StartCoroutine(call);
	}

	/// <summary>
	/// Callbacks are OnLoginResponseHandler, then the caller's callback, then
	/// LoginResponsePirateAvatarHandler, so the tokens are stored before the caller sees the
	/// response. gameVersion is parsed with Convert.ToInt32, which throws on non-numeric text
	/// before anything is sent.
	/// </summary>
	public void Login(string UID, string GCID, string DeviceToken, string FBID, string FBName, string email, string language, string[] FriendFBIDs, string gameVersion, string businessToken, Action<LoginResponse> callback = null)
	{
		//Temporary for debugging
		JellyLog.Log("Started Login on: {0} with device token {1}", LogLevelType.Log, Time.time, DeviceToken);

		//Either case, we're getting a new player, so reset the chache index counter 
		_storedCacheIndex = -1; 

        // Login always sends the platform computed at call time, not a cached value.
        var platformType = CalculatePlatformType();

	    if (!string.IsNullOrEmpty(GCID))
        {
            // Colons are stripped from a non-empty id, for example "12:34:56" becomes "123456"; a
            // null or empty id is sent unchanged.
            GCID = GCID.Replace(":", string.Empty);
        }

	    // The access token comes from the Facebook service, not from a parameter, and may be empty
	    // when there is no Facebook session.
	    string accessToken = JellyServiceLocator.PirateKingsFacebook.AccessTokenString;

	    // Only presence of the access token is logged, as "***" or "none", so the token text stays
	    // out of the log.
	    Debug.Log("[CKMCLIENT]::Login> AT=" + (string.IsNullOrEmpty(accessToken) ? "none" : "***") + ", FBID="+FBID+ " DeviceToken="+DeviceToken );

	    // LoginRequest takes FBID before DeviceToken, which is a different order from this
	    // method's parameters, so keep the order when editing this line. The integer 1 is the same
	    // extra communicator argument that SpinWheel passes.
	    var request = new LoginRequest(UID, GCID, FBID, DeviceToken, FBName, Convert.ToInt32(gameVersion), platformType, FriendFBIDs, email, language, businessToken, accessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/login", SerializeRequest(request),	GenerateCallbacksList<LoginResponse>(OnLoginResponseHandler, callback, LoginResponsePirateAvatarHandler), 1));
	}

	/// <summary>
	/// Reads the static LoginResponseContainer, so a login response must already be stored before
	/// spinning.
	/// </summary>
	public void SpinWheel(int expectedResult = SpinWheelRequest.DEFAULT_EXPECTED_RESULT, Action<SpinWheelResponse> callback = null)
	{
		var request = new SpinWheelRequest(SecretKey, SessionToken, BusinessToken, expectedResult);

	    string url;
		// The WEEnabled flag from the stored login response chooses between the two wheel
		// endpoints; the request body is the same for both.
		if (LoginResponseContainer.LoginResponse.WEEnabled)
		{
		    url = "v3.3/spin/wheel";
		}
		else
		{
		    url = "v3.3/spin/wheelLegacy";
		}

		// SpinWheelResponsePirateAvatarHandler is listed before GenericResponseHandler, so the
		// avatar handler sees the spin result before RaiseResponse updates the caches and raises
		// events.
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(url, SerializeRequest(request), GenerateCallbacksList<SpinWheelResponse>(SpinWheelResponsePirateAvatarHandler, GenericResponseHandler, callback), 1));
	}

	public void GetStatistics(Action<GetStatisticsResponse> callback = null)
	{
		var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/stats/get", SerializeRequest(request), GenerateCallbacksList<GetStatisticsResponse>(GenericResponseHandler, callback)));
	}

	public void SetCurrentPlayerPirateAvatar(string avatarId, Action<SetCurrentPlayerPirateAvatarResponse> callback = null)
	{
	    // An empty or null id never reaches the server. A locally built response with ErrorCode
	    // InvalidRequest goes straight to the callback, bypassing GenericResponseHandler, so no
	    // OnServerResponse event is raised.
	    if (string.IsNullOrEmpty(avatarId))
	    {
	        string stackTrace = Environment.StackTrace;
            Debugger.Log("CKMClient::SetCurrentPlayerPirateAvatar() pirateAvatarId == null\n" + stackTrace, Debugger.LogLevelType.Error);
	        var response  = new SetCurrentPlayerPirateAvatarResponse();
	        response.ErrorCode = ErrorCodeType.InvalidRequest;
	        callback.SafeInvoke(response);
	        return;
	    }

		var request = new SetCurrentPlayerPirateAvatarRequest(SecretKey, SessionToken, BusinessToken, avatarId);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.4/mypirates/set", SerializeRequest(request), GenerateCallbacksList<SetCurrentPlayerPirateAvatarResponse>(GenericResponseHandler, callback)));
	}

	public void GetAvailablePirateAvatarsList(Action<GetAvailablePirateAvatarsListResponse> callback = null)
	{
		var request = new GetAvailablePirateAvatarsListRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.4/mypirates/get", SerializeRequest(request), GenerateCallbacksList<GetAvailablePirateAvatarsListResponse>(GenericResponseHandler, callback)));
	}

	public void BuyPirateAvatar(Action<BuyPirateAvatarResponse> callback = null)
	{
		var request = new BuyPirateAvatarRequest(SecretKey, SessionToken, BusinessToken);
        // Here GenericResponseHandler is listed before BuyPirateAvatarResponseHandler, the
        // opposite of the SpinWheel and Steal order, so the caches are updated before the avatar
        // purchase handler runs.
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.4/mypirates/buychest", SerializeRequest(request), GenerateCallbacksList<BuyPirateAvatarResponse>(GenericResponseHandler, BuyPirateAvatarResponseHandler, callback)));
	}

	public void GetLeaderboardData(Action<LeaderboardData> callback = null)
	{
		var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/leaderboards/get", SerializeRequest(request), GenerateCallbacksList<LeaderboardData>(GenericResponseHandler, callback)));
	}

	public void UpgradeIslandItem(IslandItemType toUpgrade, Action<BuildResponse> callback = null)
	{
		// The enum member name is sent as text, so renaming an IslandItemType member changes the
		// value the server receives; repair and the attack methods follow the same rule.
		var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toUpgrade.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/island/upgrade", SerializeRequest(request), GenerateCallbacksList<BuildResponse>(GenericResponseHandler, callback)));
	}

	public void SetReferral(string referral, string deepLink, string subPublisher, Action<BaseServerResponse> callback = null)
	{
	    // "0" stays as the publisher for every platform not listed, including WebGL and the
	    // Windows player, which CalculatePlatformType reports as Facebook.
	    var publisherName = "0";
	    switch (Application.platform)
	    {
	        case RuntimePlatform.Android:
	            publisherName = "Android";
	            break;
	        case RuntimePlatform.IPhonePlayer:
	            publisherName = "IPhonePlayer";
	            break;
			case RuntimePlatform.OSXWebPlayer:
	        case RuntimePlatform.WindowsWebPlayer:
	            publisherName = "Facebook";
	            break;
	    }

		var request = new SetReferralRequest(SecretKey, SessionToken, BusinessToken, referral, deepLink, subPublisher, publisherName);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/change/referral", SerializeRequest(request), GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}

	public void SetPushNotifications(bool isEnabled, Action<BaseServerResponse> callback = null)
	{
		// bool.ToString yields "True" or "False" with a capital first letter.
		var request = new SetPushRequest(SecretKey, SessionToken, BusinessToken, isEnabled.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/change/notification", SerializeRequest(request), GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}

	public void InitFacebookPurchase(string premiumItemId, Action<FacebookPrePurchaseResponse> callback = null)
	{
		var request = new FBPremiumInitRequest(SecretKey, SessionToken, BusinessToken, premiumItemId);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/facebook/purchase/init", SerializeRequest(request), GenerateCallbacksList<FacebookPrePurchaseResponse>(GenericResponseHandler, callback)));
	}

	public void GetFacebookPurchaseStatus(string purchaseRequestId, bool isLongPoll, Action<InAppPurchaseResponse> callback = null)
	{
		var request = new FBPremiumStatusRequest(SecretKey, SessionToken, BusinessToken, purchaseRequestId);
	}

	public void FinishIsland(string[] friendFBIDs = null, Action<FinishIslandResponse> callback = null)
	{
		var request = new FriendsListRequest(SecretKey, SessionToken, BusinessToken, friendFBIDs);
		// Only OnFinishIslandResponseHandler and the caller's callback are listed, so the generic
		// avatar handler is not run for this response. A null friend list is passed to the request
		// as given.
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.3/island/finish", SerializeRequest(request), GenerateCallbacksList<FinishIslandResponse>(OnFinishIslandResponseHandler, callback)));
	}

	public void RepairIslandItem(IslandItemType toRepair, Action<BuildResponse> callback = null)
	{
		var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toRepair.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/island/repair", SerializeRequest(request), GenerateCallbacksList<BuildResponse>(GenericResponseHandler, callback)));
	}

	public void AttackRandom(IslandItemType toAttack, Action<AttackResponse> callback = null)
	{
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toAttack.ToString());
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/attack/random", SerializeRequest(request), GenerateCallbacksList<AttackResponse>(GenericResponseHandler, callback)));
	}

	public void AttackFriend(string friendSecretKey, IslandItemType toAttack, Action<AttackResponse> callback = null)
	{
        // friendSecretKey names the target player, while the caller's own SecretKey identifies the
        // attacker.
        AttackFriendRequest request = new AttackFriendRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey, toAttack.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/attack/friend", SerializeRequest(request), GenerateCallbacksList<AttackResponse>(GenericResponseHandler, callback)));
	}

	public void AttackRevenge(int RevengeIndex, IslandItemType toAttack, Action<AttackResponse> callback = null)
	{
		// The revenge index is sent as its decimal string, for example 3 becomes "3";
		// ViewRevengeIsland and ViewNewsPlayerIsland convert their indexes the same way.
		var request = new AttackRevengeRequest(SecretKey, SessionToken, BusinessToken, RevengeIndex.ToString(), toAttack.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/attack/revenge", SerializeRequest(request), GenerateCallbacksList<AttackResponse>(GenericResponseHandler, callback)));
	}

	public void Steal(byte StealIndex, string[] friendFBIDs, Action<StealResponse> callback = null)
	{

		var request = new StealRequest(SecretKey, SessionToken, BusinessToken, StealIndex, friendFBIDs);
		// StealIndex is a byte, so it is limited to 0 to 255. The avatar handler runs before
		// GenericResponseHandler, as in SpinWheel.
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/attack/steal", SerializeRequest(request), GenerateCallbacksList<StealResponse>(StealResponsePirateAvatarHandler, GenericResponseHandler, callback)));
	}

	public void ViewRevengeIsland(int RevengeIndex, Action<ViewIslandResponse> callback = null)
	{
        ViewRevengeIslandRequest request = new ViewRevengeIslandRequest(SecretKey, SessionToken, BusinessToken, RevengeIndex.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/island/view/revenge", SerializeRequest(request), GenerateCallbacksList<ViewIslandResponse>(GenericResponseHandler, callback)));
	}

	public void ViewPlayerIsland(string playerSecretKey, Action<ViewIslandResponse> callback = null)
	{
        ViewPlayerIslandRequest request = new ViewPlayerIslandRequest(SecretKey, SessionToken, BusinessToken, playerSecretKey);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/island/view", SerializeRequest(request), GenerateCallbacksList<ViewIslandResponse>(GenericResponseHandler, callback)));
	}

	public void ViewNewsPlayerIsland(int newsIndex, Action<ViewIslandResponse> callback = null)
	{
        ViewNewsIslandRequest request = new ViewNewsIslandRequest(SecretKey, SessionToken, BusinessToken, newsIndex.ToString());
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/island/view/news", SerializeRequest(request), GenerateCallbacksList<ViewIslandResponse>(GenericResponseHandler, callback)));
	}

	public void GetSlotMachineSpinsAmount(Action<GetSlotSpinsAmountResponse> callback = null)
	{
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/spin/slot/get", SerializeRequest(request), GenerateCallbacksList<GetSlotSpinsAmountResponse>(GenericResponseHandler, callback)));
	}

	public void SpinSlotMachine(Action<SlotSpinResponse> callback = null, SlotMachineResultType expectedResult = SlotMachineResultType.None)
	{
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/spin/slot", SerializeRequest(request), GenerateCallbacksList<SlotSpinResponse>(GenericResponseHandler, callback)));
	}

	public void OpenChest(Action<OpenChestResponse> callback = null)
	{
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/slot/chest", SerializeRequest(request), GenerateCallbacksList<OpenChestResponse>(GenericResponseHandler, callback)));
	}

	public void HandleAppStorePurchase(string itemId, string transactionId, Action<InAppPurchaseResponse> callback = null)
	{
        AppStorePurchaseRequest request = new AppStorePurchaseRequest(SecretKey, SessionToken, BusinessToken, itemId, transactionId);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/appstore", SerializeRequest(request), GenerateCallbacksList<InAppPurchaseResponse>(GenericResponseHandler, callback)));
	}

	public void HandleGoogleStorePurchase(string itemId, string receipt, string signature, Action<InAppPurchaseResponse> callback = null)
	{
		// Receipt and signature travel as one field, joined by the literal separator in the format
		// string; the separator must stay identical to the one the receiving side splits on.
		GooglePlayPurchaseRequest request = new GooglePlayPurchaseRequest(SecretKey, SessionToken, BusinessToken, itemId, string.Format ("{0}-!-!-!{1}", receipt, signature));
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/googlestore", SerializeRequest(request), GenerateCallbacksList<InAppPurchaseResponse>(GenericResponseHandler, callback)));
	}

	public void GetPremiumItemInfo(string itemId, Action<InAppPurchaseResponse> callback = null, float callDelay = 0)
	{
		var request = new PremiumItemInfoRequest(SecretKey, SessionToken, BusinessToken, itemId);
		// Goes through WebServiceCallWithDelay, passing 0 and RETRY_MIN_DELAY as the trailing
		// arguments.
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCallWithDelay("v3.2/shop/info", SerializeRequest(request), GenerateCallbacksList<InAppPurchaseResponse>(GenericResponseHandler, callback), 0, RETRY_MIN_DELAY));
	}

	public void ChangePlayerSettings(byte newFlag, byte newAvatar, Action<BaseServerResponse> callback = null)
	{
        // Byte values go out as decimal strings, for example a flag of 7 becomes "7".
        ChangeSettingsRequest request = new ChangeSettingsRequest(SecretKey, SessionToken, BusinessToken, newFlag.ToString(), newAvatar.ToString());
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/change/settings", SerializeRequest(request), GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}

	public void ChangePlayerName(string newName, byte newAvatar, Action<EnterNameResponse> callback = null)
	{
        ChangeNameRequest request = new ChangeNameRequest(SecretKey, SessionToken, BusinessToken, newName, newAvatar.ToString());
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/change/name", SerializeRequest(request), GenerateCallbacksList<EnterNameResponse>(GenericResponseHandler, callback)));
	}

	public void UsePromoCode(string promoCode, Action<PromoCodeResponse> callback = null)
	{
        // No JSON body is built here: null is passed as data, and the SecretKey and the promo code
        // go to the communicator as extra arguments after two zeros. SessionToken and
        // BusinessToken are not sent with this call.
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("promo/use", null, GenerateCallbacksList<PromoCodeResponse>(GenericResponseHandler, callback), 0, 0, SecretKey, promoCode));
	}

	public void Cheat(Action<BaseServerResponse> callback = null)
	{
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/cheat", SerializeRequest(request), GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}

	public void ReceiveFullInviteBonus(Action<BaseServerResponse> callback = null)
	{
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/invite/complete", SerializeRequest(request), GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}
			
	public void ReceiveVideoOfferChest(int retryCount, RewardedVideoPlacementType placementType, Action<VideoBonusClaimResponse> callback = null, int? outOfSpinsFunnelIndex = null)
	{
        // retryCount and the optional funnel index are passed to the request unchanged; a null
        // funnel index stays null.
        VideoBonusClaimRequest request = new VideoBonusClaimRequest(SecretKey, SessionToken, BusinessToken, retryCount, placementType, outOfSpinsFunnelIndex);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.5/incentivized/video/claimbonus", SerializeRequest(request), GenerateCallbacksList<VideoBonusClaimResponse>(GenericResponseHandler, callback)));
	}

	public void ReceiveVideoOfferStealIslandHint(Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.VideoStealIslandHintResponse> callback = null)
	{
		var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.5/incentivized/video/getStealHint", SerializeRequest(request), GenerateCallbacksList<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.VideoStealIslandHintResponse>(GenericResponseHandler, callback)));
	}

	public void UpgradeCompletedIsland(byte islandIndex, Action<UpgradeCompleteIslandResponse> callback = null)
	{
        // islandIndex is a byte, so only indexes 0 to 255 can be sent.
        UpgradeCompletedIslandRequest request = new UpgradeCompletedIslandRequest(SecretKey, SessionToken, BusinessToken, islandIndex);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/island/completed/upgrade", SerializeRequest(request), GenerateCallbacksList<UpgradeCompleteIslandResponse>(GenericResponseHandler, callback)));
	}

	public void ClaimCompletedIsland(Action<ClaimCompleteIslandsBucketResponse> callback = null)
	{
		var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.2/island/completed/claim", SerializeRequest(request), GenerateCallbacksList<ClaimCompleteIslandsBucketResponse>(GenericResponseHandler, callback)));
	}

	public void SetLanguage(string language, Action<SetLanguageResponse> callback = null)
	{
		// SetLanguageRequest takes the language first and the credentials after it, unlike most
		// request constructors here.
		SetLanguageRequest request = new SetLanguageRequest(language, SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.5/set/language", SerializeRequest(request), GenerateCallbacksList<SetLanguageResponse>(GenericResponseHandler, callback)));
	}

	public void GetLanguage(Action<GetLanguageResponse> callback = null)
	{
		GetLanguageRequest request = new GetLanguageRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.5/get/language", SerializeRequest(request), GenerateCallbacksList<GetLanguageResponse>(GenericResponseHandler, callback)));
	}

	public void GetFriends(long unixTimeStamp, Action<GetFriendsResponse> callback = null)
	{
		GetFriendsRequest request = new GetFriendsRequest(SecretKey, SessionToken, BusinessToken, unixTimeStamp);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/getFriends", SerializeRequest(request), GenerateCallbacksList<GetFriendsResponse>(GenericResponseHandler, callback)));
	}

	public void GetPlayerByCode(string playerCode, Action<GetPlayerByCodeResponse> callback = null)
	{
		GetPlayerByCodeRequest request = new GetPlayerByCodeRequest(SecretKey, SessionToken, BusinessToken, playerCode);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/getPlayerByCode", SerializeRequest(request), GenerateCallbacksList<GetPlayerByCodeResponse>(GenericResponseHandler, callback)));
	}

	public void GetFriendRequests(Action<GetFriendRequestsResponse> callback)
	{
		GetFriendRequests request = new GetFriendRequests(SecretKey, SessionToken, BusinessToken);
		// The callback has no default value, and the generic type is inferred from it; a null
		// callback is still dropped by GenerateCallbacksList.
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/getFriendRequests", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler, callback)));
	}

	public void SendFriendRequest(string inviteeSecretKey, Action<BaseServerResponse> callback = null)
	{
		SendFriendInviteRequest request = new SendFriendInviteRequest(SecretKey, SessionToken, BusinessToken, inviteeSecretKey);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/sendFriendRequest", SerializeRequest(request), GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}

	public void DeclineFriendRequest(string friendSecretKey, Action<DeclineFriendResponse> callback)
	{
		DeclineFriendRequest request = new DeclineFriendRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/DeclineFriendRequest", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler, callback)));
	}

	public void RemoveFriend(string friendSecretKey, Action<RemovePlayerResponse> callback)
	{
		var request = new RemovePlayerRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/removeFriend", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler, callback)));
	}

	public void ApproveFriendRequest(string friendSecretKey, Action<ApproveFriendResponse> callback)
	{
		// Approve, decline and remove all identify the other player by their secret key.
		var request = new PirateKings.Web_Service.ServerObjects.Requests.AprovedFriendRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/friendsConnector/approveFriendRequest", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler, callback)));
	}

	public void GetPlayerShareLink(GetPlayerShareLinkRequest.ShareLinkType linkType, Action<GetPlayerShareLinkResponse> callback = null)
	{
		var request = new GetPlayerShareLinkRequest(SecretKey, SessionToken, BusinessToken, linkType);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v4.0/links/getShareURL", SerializeRequest(request), GenerateCallbacksList<GetPlayerShareLinkResponse>(GenericResponseHandler, callback)));
	}

	public void GetPowerups(Action<Assets.Scripts.Web_Service.ServerObjects.Responses.PowerupsDataResponse> callback = null)
	{
		var request = new PowerupsDataRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.6/powerups/getItems", SerializeRequest(request), 
			GenerateCallbacksList<PowerupsDataResponse>(GenericResponseHandler, callback)));
	}

	public void GetGiftData(Action<GetGiftDataResponse> callback)
	{
		GetGiftDataRequest request = new GetGiftDataRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.6/gifting/getGiftData", SerializeRequest(request),
			GenerateCallbacksList<GetGiftDataResponse>(GenericResponseHandler, callback)));
	}

	public void GetGifts(Action<GetGiftsResponse> callback)
	{
		var request = new Web_Service.ServerObjects.Requests.GetGiftsRequest(SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.6/gifting/getGifts", SerializeRequest(request),
			GenerateCallbacksList<GetGiftsResponse>(GenericResponseHandler, callback)));
	}

	public void SendGiftBox(string giftId, List<GiftPlayer> players, Action<PirateKings.Web_Service.ServerObjects.Responses.SendGiftBoxResponse> callback)
	{
		// The gifting requests take their own arguments before the three credentials, which
		// reverses the order used elsewhere.
		var request = new Web_Service.ServerObjects.Requests.SendGiftBoxRequest(giftId, players, SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.6/gifting/sendGiftBox", SerializeRequest(request),
			GenerateCallbacksList<PirateKings.Web_Service.ServerObjects.Responses.SendGiftBoxResponse>(GenericResponseHandler, callback)));
	}

	public void ClaimGift(string giftId, Action<ClaimGiftResponse> callback)
	{
		var request = new ClaimGiftRequest(giftId, SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.6/gifting/claimGift", SerializeRequest(request),
			GenerateCallbacksList<ClaimGiftResponse>(GenericResponseHandler, callback)));
	}

	public void SendFourthShield(string friendSecretKey, Action<BaseServerResponse> callback = null)
	{
		// The friend's key comes first, then the caller's credentials.
		var request = new SendFourthShieldRequest(friendSecretKey, SecretKey, SessionToken, BusinessToken);
		CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall("v3.6/gifting/sendFourthShield", SerializeRequest(request),
			GenerateCallbacksList<BaseServerResponse>(GenericResponseHandler, callback)));
	}

	#endregion //GENERAL

	#region COMMUNICATION HANDLERS


	/// <summary>
	/// The object is serialized with Json.NET, non-ASCII characters escaped as \uXXXX, and encoded as
	/// ASCII bytes, which become the request body. Only the type name is logged, never the content
	/// with the tokens.
	/// </summary>
	private static byte[] SerializeRequest(object request)
	{
		string requestJson = JsonConvert.SerializeObject(request, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
		Debugger.Log("Sending request: " + (request != null ? request.GetType().Name : "null"));
		return Encoding.ASCII.GetBytes(requestJson);
	}

	/// <summary>
	/// Pushes a locally built response through the same path a server reply takes: the generic
	/// avatar handler, then the caches and events in RaiseResponse, without any network call.
	/// </summary>
	public void FakeResponse<T>(T response) where T : BaseServerResponse
	{
		GenericResponseHandler(response);
	}

	private void SpinWheelResponsePirateAvatarHandler(SpinWheelResponse spinWheelResponse)
	{
	    // These four private handlers only forward the typed response to the avatar response
	    // handler from the service locator; they appear in the callback lists of SpinWheel, Steal,
	    // Login and BuyPirateAvatar.
	    JellyServiceLocator.PirateAvatarResponseHandler.HandleSpinWheelResponse(spinWheelResponse);
	}

	private void StealResponsePirateAvatarHandler(StealResponse stealResponse)
	{
        JellyServiceLocator.PirateAvatarResponseHandler.HandleStealResponse(stealResponse);
	}

	private void LoginResponsePirateAvatarHandler(LoginResponse response)
	{
        JellyServiceLocator.PirateAvatarResponseHandler.HandleLoginResponse(response);
	}

	private void BuyPirateAvatarResponseHandler(BuyPirateAvatarResponse response)
	{
        JellyServiceLocator.PirateAvatarResponseHandler.HandleBuyPirateAvatarResponse(response);
	}

	/// <summary>
	/// The avatar handler runs before RaiseResponse, so any change it makes to the response is
	/// already in place when the caches update and OnServerResponse fires.
	/// </summary>
	private void GenericResponseHandler<T>(T response) where T : BaseServerResponse
	{
        JellyServiceLocator.PirateAvatarResponseHandler.HandleGenericResponse(response);
	    RaiseResponse(response);
	}

	/// <summary>
	/// The response must be non-null, because WheelEconomy is read before any check.
	/// </summary>
	private void OnFinishIslandResponseHandler (FinishIslandResponse response)
	{
		// A finish response without an economy keeps the previous LatestWheelEconomy and only
		// writes a trace entry.
		if (response.WheelEconomy == null)
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Received null economy on finish-island.", "Main");
		}
		else
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Got new wheel economy: " + response.WheelEconomy, "Main");
        		// LatestWheelEconomy is replaced with a new WheelEconomy built from the response
        		// value.
        		LatestWheelEconomy = new WheelEconomy(response.WheelEconomy);
		}
		// This fires before RaiseResponse, so at this point LatestPlayerIslandImage still holds
		// the island from before the finish.
		if (OnPlayerIslandLevelChanged != null) OnPlayerIslandLevelChanged(response.Island, LatestWheelEconomy);
		RaiseResponse(response);
	}

	/// <summary>
	/// A null response returns early with no RaiseResponse, so OnServerResponse is not raised for
	/// it. When there are no errors, the tokens are stored even if IsValid is false, while the
	/// cache index and the attribution log need a valid response. When there are errors, the tokens
	/// from any earlier login are kept.
	/// </summary>
	private void OnLoginResponseHandler(LoginResponse loginResponse)
	{
        if (loginResponse == null)
	    {
	        Debugger.Log("Received null login response!!!", Debugger.LogLevelType.Error);
	        return;
	    }
	    // A null error list and an empty one are both treated as success by IsNullOrEmpty.
	    List<string> loginErrors = loginResponse.GetErrors();
        if(loginErrors.IsNullOrEmpty())
		{
            loginResponse.RecalculateCreateDate();
			SecretKey = loginResponse.Key;
			SessionToken = loginResponse.SessionToken;
	        // BusinessToken comes from the Facebook service at the time of the response, not from
	        // the login response itself.
	        BusinessToken = JellyServiceLocator.PirateKingsFacebook.BusinesToken;
            if (loginResponse.IsValid)
			{
				// RaiseResponse later stores the cache index from PlayerState again, so both
				// writes must agree.
				_storedCacheIndex = loginResponse.PlayerState.CacheIndex;
				Debugger.Log("New stored cache index received: " + _storedCacheIndex);
				Debugger.Log("User Data: Secret key and SessionToken received", Debugger.LogLevelType.Log);
				LogAttributionData (loginResponse.AttributionData);
			}

			JellyServiceLocator.TraceLogManager.WriteEntry("Got new wheel economy: " + loginResponse.WheelEconomy, "Main");
			// A successful login always replaces the economy, even when the response is not valid.
			LatestWheelEconomy = new WheelEconomy(loginResponse.WheelEconomy);
		}
		else
		{
			// Each error is prefixed with a tab and there is no newline between errors, so
			// ["A","B"] gives "Login erros:\n\tA\tB".
			string loginErrorsString = "Login erros:\n";
			foreach (string loginError in loginErrors)
			{
				loginErrorsString += "\t" + loginError;
			}
            JellyServiceLocator.TraceLogManager.WriteEntry(loginErrorsString, "Main");
		}

        // This runs on both branches and before RaiseResponse, so every listener sees item IDs
        // that are already lowercased.
        ValidatePremiumPackages(loginResponse);
		RaiseResponse(loginResponse);
	}

    /// <summary>
    /// A small utility that fixes sku names that start with an upper case letter. 
    /// This utility is here since the server still returns wrong values.
    /// </summary>
    /// <param name="loginResponse"></param>
    private void ValidatePremiumPackages(LoginResponse loginResponse)
    {
        // The item IDs of all five premium packages are lowercased first. PopulateExtraData then
        // runs only for the cash store and spin store packages, and because it comes after the
        // lowering it gets the lowercased IDs.
        PremiumItemIdToLower(loginResponse.CashStorePremiumPackage);
        PremiumItemIdToLower(loginResponse.SpinStorePremiumPackage);
        PremiumItemIdToLower(loginResponse.OutOfCashPremiumPackage);
        PremiumItemIdToLower(loginResponse.OutOfSpinsPremiumPackage);
        PremiumItemIdToLower(loginResponse.SlotTokensPremiumPackage);

        if (loginResponse.CashStorePremiumPackage != null)
        {
            loginResponse.CashStorePremiumPackage.PopulateExtraData();
        }

        if (loginResponse.SpinStorePremiumPackage != null)
        {
            loginResponse.SpinStorePremiumPackage.PopulateExtraData();
            
        }
    }

    /// <summary>
    /// A null package, or one with a null or empty item list, is left as it is. Otherwise each item
    /// must have a non-null ID, which is lowercased culture-independently, for example "Gold_Pack"
    /// becomes "gold_pack".
    /// </summary>
    private static void PremiumItemIdToLower(ClientPremiumPackage premiumPackage)
    {
        if(premiumPackage == null || premiumPackage.Items.IsNullOrEmpty())
            return;

        foreach (var premiumItem in premiumPackage.Items)
        {
            premiumItem.ID = premiumItem.ID.ToLowerInvariant();
        }
    }

    /// <summary>
    /// A null or empty array logs nothing. Null entries are skipped, and every other entry adds one
    /// "Name : Value" line to a single log message.
    /// </summary>
    private static void LogAttributionData(DynamicParameter[] parameters)
    {
		if (parameters.IsNullOrEmpty()) return;

		var attributionDataLog = new StringBuilder();
		attributionDataLog.AppendLine("Attribution Data:");
		foreach (var parameter in parameters)
		{
			if (parameter == null) continue;
			attributionDataLog.AppendLine(string.Format("{0} : {1}", parameter.Name, parameter.Value));
		}
		Debugger.Log(attributionDataLog.ToString(), Debugger.LogLevelType.Log);
    }

	#endregion //COMMUNICATION HANDLERS

	#region UTILS & BOILERPLATE

	/// <summary>
	/// A null response is ignored and raises no event. A connection failure skips the session check
	/// and all caching, then goes straight to OnServerResponse.
	/// </summary>
	private void RaiseResponse(BaseServerResponse response)
	{
		if (response == null)
		{
			return;
		}

		if (!response.IsConnectionFailure)
		{
			// The session-expired popup is shown only when a GUIManager instance exists; the
			// response still reaches the listeners either way.
			if (response.ErrorCode == ErrorCodeType.SessionExpired && JellySingletonHolder<GUIManager, GUIManager>.Instance != null)
			{
				response.ErrorCode = ErrorCodeType.SessionExpired;
				JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowMessagePopup(MessagePopup.PopupType.SessionExpired, false, PopupTrigger.None, -1);
			}
			if (response.PlayerState != null)
			{
				LatestPlayerImage = response.PlayerState;
				// The cache index follows each player state received, whatever the response type,
				// so the most recent response wins.
				_storedCacheIndex = response.PlayerState.CacheIndex;
				if (OnPlayerStateChanged != null)
				{
					OnPlayerStateChanged(LatestPlayerImage);
				}
			}
			if (response.Island != null)
			{
				LatestPlayerIslandImage = response.Island;
				if (OnPlayerIslandChanged != null)
				{
					OnPlayerIslandChanged(response.Island);
				}
			}
			// An invalid response still updates the caches above before the warning is logged.
			if (!response.IsValid)
			{
				Debugger.Log(string.Format("Received error from server: {0}", response.ErrorCode), Debugger.LogLevelType.Warn);
			}
		}

		if (OnServerResponse != null)
		{
			OnServerResponse(response);
		}

		
	}

	/// <summary>
	/// Keeps the non-null actions in their given order, for example (GenericResponseHandler, null)
	/// becomes a one-item list. That order is the order the methods above rely on when they list
	/// avatar handlers before or after GenericResponseHandler.
	/// </summary>
	private List<Action<T>> GenerateCallbacksList<T>(params Action<T>[] callbacks) where T : BaseServerResponse
	{
		List<Action<T>> list = new List<Action<T>>();
		foreach (var action in callbacks)
		{
			if (action != null)
			{
				list.Add(action);
			}
		}
		return list;
	}

	#endregion UTILS & BOILERPLATE

	#region EVENT HANDLERS

	/// <summary>
	/// These relays raise the public event only when it has subscribers, so a communicator event
	/// with no listeners here is dropped.
	/// </summary>
	private void OnTimeoutCalled()
	{
		if (OnTimeout != null) OnTimeout();
	}

	private void OnOutOfSyncCalled()
	{
		if (OnOutOfSync != null) OnOutOfSync();
	}

	private void OnCompleteConnectionFailureCalled()
	{
		if (OnCompleteConnectionFailure != null) OnCompleteConnectionFailure();
	}

	/// <summary>
	/// Seven events are cleared, while OnPlayerIslandLevelChanged keeps its subscribers. The
	/// handlers that Initialize attached to ServerCommunicator stay attached.
	/// </summary>
	private void OnLevelWasLoaded()
	{
		OnServerResponse = null;
		OnCompleteConnectionFailure = null;
		OnPlayerStateChanged = null;
		OnPlayerIslandChanged = null;
		OnServerChange = null;
		OnOutOfSync = null;
		OnTimeout = null;
	}

	/// <summary>
	/// Disposing only clears event subscribers; the tokens, cached images and communicator
	/// subscriptions remain, so the instance can still send requests.
	/// </summary>
	public void Dispose()
	{
		OnLevelWasLoaded();
	}
	#endregion EVENT HANDLERS

} //Class CKMClient ends
