/*
 * Wraps the Facebook manager taken from the service locator into game-level calls for SDK
 * start-up, login, profile and friend data, invites, wall and Open Graph posts, app events and web
 * payments. Almost every operation hands a request to the manager and routes its asynchronous
 * result through a success and a failure handler, which log and then invoke the caller's callback.
 * Two fields hold the shared session state: the last login result, which backs IsLoggedIn, the
 * user id and the permission checks, and the last full user data, which backs the profile
 * properties, the friend lists and the avatar atlas. Initialize is meant to run before Login;
 * login then chains through permission checks, an optional publish-permission request and a final
 * full user data request, and only that last step reports success. Logout and a failed login clear
 * both fields, after which the properties return empty strings, empty arrays or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using UnityEngine;

using MideRel;
using MideRel.Extensions;
using MideRel.Utils;
using MideRel.Facebook;
using MideRel.Facebook.DataTypes.Json;
using MideRel.Facebook.DataTypes.SdkCallResults;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.Facebook.DataTypes.Permissions;

using Facebook.Unity;
using MideRel.FacebookConnector.Utils;
using MideRel.Textures;
using MideRel.Textures.Composites;

using PirateKings.Framework.Services;
using PirateKings.Facebook.Responses.DataTypes;
using PirateKingsConfigurationEditor;

/// <summary>
/// Keeps no engine component of its own: coroutines are started through the injected
/// CoroutineService and the friends shader comes from the injected FacebookSettings, so both are
/// dereferenced when the login wait, the logout wait or the atlas build starts.
/// </summary>
public class PirateKingsFacebook
{
    /// <summary>
    /// Graph query used by RequestFullUserData when user_friends is granted; besides profile fields
    /// it pulls up to 5000 playing friends with name, picture and id, up to 5000 invitable friends,
    /// and the business token, all deserialized into one FacebookFullUserDataResponse.
    /// </summary>
    private const string ME_FULL_DATA_API_REQUEST = "me?fields=permissions,id,name,email,age_range,picture,first_name,last_name,gender,birthday,third_party_id,friends.limit(5000).fields(name,picture,id),invitable_friends.limit(5000),token_for_business";
    /// <summary>
    /// Same profile query without the friends and invitable_friends fields, chosen when
    /// user_friends is not granted, so PlayingFriends and InvitableFriends stay empty after such a
    /// login.
    /// </summary>
    private const string ME_FULL_DATA_NO_FRIENDS_API_REQUEST = "me?fields=permissions,id,name,email,age_range,picture,first_name,last_name,gender,birthday,third_party_id,token_for_business";
    private const string CURRENCY_API_REQUEST = "me?fields=currency";
    /// <summary>
    /// Formatted with a scoped id in LoadProfilePictureForScopedId to build the picture request
    /// that is passed to the memory texture cache.
    /// </summary>
    private const string PROFILE_PICTURE_URL_TEMPLATE = "https://graph.facebook.com/{0}/picture";
    private const string INVITE_REQUEST_TITLE = "Come play Pirate Kings!";
    private const string INVITE_REQUEST_MESSAGE = "needs your help! Could you send me some Spins?";
    private const string INVITE_REQUEST_DATA = "invite";
    /// <summary>
    /// Upper bound of ids per invite request; SendInviteToFriends splits longer lists, so 120 ids
    /// go out as batches of 50, 50 and 20, each sent only after the previous one succeeds.
    /// </summary>
    private const int MAX_INVITE_IDS_AMOUNT = 50;
    private const string ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL = "Facebook SDK call result is null";
    private const string ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE = "Can't parse Facebook response";
    private const string ERROR_STRING_FACEBOOK_LOGIN_FAILED_TEMPLATE = "Facebook login failed. Reason: {0}; Error: {1}; RawResult: {2}";

    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public IRalraFenSettings FacebookSettings { get; set; }

    private Texture2D _defaultFacebookProfile;

    /// <summary>
    /// Set when a login or a permission grant succeeds and cleared by logout and by a failed
    /// permission-flow login; IsLoggedIn, UserId, AccessTokenString and every granted-permission
    /// check read it.
    /// </summary>
    private FacebookSdkLoginResult _lastLoginResult;
    /// <summary>
    /// Written only when a full user data response parses; read by the profile properties, the
    /// friend id lists and the avatar atlas, and cleared together with the login result.
    /// </summary>
    private FacebookFullUserDataResponse _lastFullUserData;

    /// <summary>
    /// True from the first Initialize call until the manager reports success or failure; while it
    /// is set, further Initialize calls only add handlers and Login defers itself to a polling
    /// coroutine.
    /// </summary>
    private bool _isInInitializationState;
    private bool _runOnIos9OrNewer;
    /// <summary>
    /// Taken from the prelogin data once per initialization; when the iOS 9 flag is set and this is
    /// false, AskForWritePermissionsIfNecessary skips the publish request.
    /// </summary>
    private bool _shouldRequestPublishPermissionOnIos9;

    /// <summary>
    /// Handlers from every Initialize call made during one initialization run accumulate here and
    /// are fired together with the single outcome of that run.
    /// </summary>
    private event Action _endOfInitSuccessHandlers;
    private event Action<FacebookSdkCallFailReason> _endOfInitFailHandlers;

    #region Static Data

    /// <summary>
    /// Chosen by each Login call from the two static sets; the read, publish and critical
    /// permission checks all derive their scopes from it, so it stays null until Login has run
    /// once.
    /// </summary>
    private FacebookRequestedPermission[] LoginPermissions{ get; set; }

    private readonly FacebookPermission[] EDITOR_REQUIRED_LOGIN_PERMISSIONS = new FacebookPermission[]
    {
        new FacebookPermission
        {
            PermissionName = FacebookPermissionName.user_friends,
        },
        new FacebookPermission
        {
            PermissionName = FacebookPermissionName.email,
        },
        new FacebookPermission
        {
            PermissionName = FacebookPermissionName.public_profile,
        },
        new FacebookPermission
        {
            PermissionName = FacebookPermissionName.publish_actions,
        },
    };

    private static int[] DISABLE_LOGIN_WITH_PUBLISH_ON_IOS_FROM_VERSION = new[]
    {
        9,
        0
    };

    /// <summary>
    /// Permission set for logins that need friends: public_profile and user_friends are critical,
    /// so declining either one makes the login fail with CriticalPermissionNotGranted, while email
    /// and publish_actions may be declined.
    /// </summary>
    public static readonly FacebookRequestedPermission[] LOGIN_PERMISSIONS_FRIENDS_REQUIRED = new FacebookRequestedPermission[]
    {
        new FacebookRequestedPermission(FacebookPermissionName.email, FacebookPermissionPriority.Optional, FacebookPermissionAction.Read),
        new FacebookRequestedPermission(FacebookPermissionName.public_profile, FacebookPermissionPriority.Critical, FacebookPermissionAction.Read),
        new FacebookRequestedPermission(FacebookPermissionName.user_friends, FacebookPermissionPriority.Critical, FacebookPermissionAction.Read),
        new FacebookRequestedPermission(FacebookPermissionName.publish_actions, FacebookPermissionPriority.Optional, FacebookPermissionAction.Publish),
    };

    /// <summary>
    /// Permission set for logins without a friends requirement: only public_profile is critical, so
    /// a user who declines user_friends still logs in, gets the query without friends and can be
    /// asked later through AskForFriendsPermission.
    /// </summary>
    public static readonly FacebookRequestedPermission[] LOGIN_PERMISSIONS_FRIENDS_NOT_REQUIRED = new FacebookRequestedPermission[]
    {
        new FacebookRequestedPermission(FacebookPermissionName.email, FacebookPermissionPriority.Optional, FacebookPermissionAction.Read),
        new FacebookRequestedPermission(FacebookPermissionName.public_profile, FacebookPermissionPriority.Critical, FacebookPermissionAction.Read),
        new FacebookRequestedPermission(FacebookPermissionName.user_friends, FacebookPermissionPriority.Optional, FacebookPermissionAction.Read),
        new FacebookRequestedPermission(FacebookPermissionName.publish_actions, FacebookPermissionPriority.Optional, FacebookPermissionAction.Publish),
    };

    /// <summary>
    /// Requested alone by AskForFriendsPermission as a read permission, after the session already
    /// exists.
    /// </summary>
    public static readonly FacebookRequestedPermission FRIENDS_PERMISSION = new FacebookRequestedPermission(FacebookPermissionName.user_friends, FacebookPermissionPriority.Optional, FacebookPermissionAction.Read);
    #endregion

    #region Init
    /// <summary>
    /// Starts the manager once and tells every caller how it ended: null callbacks are ignored, and
    /// a call made while initialization is running only adds its callbacks, which then fire with
    /// the outcome of the run already in progress.
    /// </summary>
    public void Initialize(string applicationId, Action successCallback, Action<FacebookSdkCallFailReason> failedCallback)
    {
        if (successCallback != null)
        {
            _endOfInitSuccessHandlers += successCallback;
        }

        if (failedCallback != null)
        {
            _endOfInitFailHandlers += failedCallback;
        }

        if (_isInInitializationState)
        {
            return;
        }

        _isInInitializationState = true;

        // Computed before the manager starts so AskForWritePermissionsIfNecessary can read it
        // during any later login.
        _runOnIos9OrNewer = this.IsIos9OrNewer();
        var prelogin = JellyServiceLocator.PreloginManager;
        // Missing prelogin data counts as false, so on an iOS 9 device with no prelogin data the
        // publish request would be skipped.
        _shouldRequestPublishPermissionOnIos9 = prelogin.Data != null && prelogin.Data.RequestPublishPermissionsOnIos9;

        // The third lambda turns that manager callback into a failure with SdkIsNotInitialized, so
        // it reaches the same fail handlers as a normal failure.
        this.Manager.Initialize(this.OnInitializedSuccess, this.OnInitializedFail, () => this.OnInitializedFail(FacebookSdkCallFailReason.SdkIsNotInitialized), 0f, applicationId, true, true, true, true, true, null, "en_US", null);
    }

    /// <summary>
    /// Clears the busy flag first, so a Login waiting in WaitForEndOnInitializationAndCallLogin
    /// proceeds on its next frame, then fires and drops the queued success handlers so each one
    /// runs exactly once.
    /// </summary>
    private void OnInitializedSuccess()
    {
        _isInInitializationState = false;

        if (_endOfInitSuccessHandlers != null)
        {
            _endOfInitSuccessHandlers.Invoke();
            _endOfInitSuccessHandlers = null;
        }
    }

    /// <summary>
    /// Failure counterpart of OnInitializedSuccess: clears the flag, fires the queued fail handlers
    /// with the reason and drops them; a Login waiting on the flag still resumes afterwards and
    /// takes its normal path.
    /// </summary>
    private void OnInitializedFail(FacebookSdkCallFailReason failedReason)
    {
        _isInInitializationState = false;

        if (_endOfInitFailHandlers != null)
        {
            _endOfInitFailHandlers.Invoke(failedReason);
            _endOfInitFailHandlers = null;
        }
    }
    #endregion

    #region Login

    /// <summary>
    /// Starts a login and reports once through the callback with (succeeded, error message, fail
    /// reason). An existing SDK session with a current access token takes the token flow; otherwise
    /// the read-permission flow runs. Both end in RequestFullUserData on success.
    /// </summary>
    public void Login(Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback, bool isFriendsPermissionsRequired)
    {
        // The chosen set stays in LoginPermissions after the call, so later permission checks use
        // the scope of the most recent Login.
        if (isFriendsPermissionsRequired)
        {
            this.LoginPermissions = LOGIN_PERMISSIONS_FRIENDS_REQUIRED;
        }
        else
        {
            this.LoginPermissions = LOGIN_PERMISSIONS_FRIENDS_NOT_REQUIRED;
        }

        JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.LoginToFacebookEvent());

        // Combining delegates makes the analytics event fire after the caller's own handler on
        // every result; if the caller passed null, the analytics handler becomes the whole
        // callback.
        onLoginCompleteCallback += (didSucceed, reason, failReason) =>
        {
            JellyServiceLocator.CloudAnalytics.SendEvent(new PirateKings.CloudAnalytics.EventTypes.FbLoginCompleteEvent(didSucceed, reason));
        };

        // While initialization runs the manager cannot log in yet, so the coroutine re-enters
        // Login once the flag drops, with the same callback and friends requirement.
        if (this._isInInitializationState)
        {
            this.CoroutineService.StartCoroutine(this.WaitForEndOnInitializationAndCallLogin(onLoginCompleteCallback, isFriendsPermissionsRequired));
            return;
        }

        // A stored session is reused only when the manager is initialized, reports a login and the
        // SDK still holds a current access token; any of the three missing sends the user through
        // the permission dialog.
        var hasPreviousSessionToProcced = this.Manager.IsInitialized && this.Manager.IsLoggedIn && AccessToken.CurrentAccessToken != null;

        Debugger.Log("[PirateKingsFacebook]::Login(). Has previous session=" + hasPreviousSessionToProcced);

        if (hasPreviousSessionToProcced)
        {
            var accessToken = AccessToken.CurrentAccessToken;

            this.LoginWithAccessTokenFlow(accessToken, onLoginCompleteCallback);
        }
        else
        {
            this.LoginWithPermissionsFlow(onLoginCompleteCallback);
        }
    }

    /// <summary>
    /// Requests only the read part of LoginPermissions; publish permissions are asked separately
    /// afterwards by AskForWritePermissionsIfNecessary, once the critical read permissions have
    /// been checked.
    /// </summary>
    private void LoginWithPermissionsFlow(Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback)
    {
        Debugger.Log("[PirateKingsFacebook]::LoginWithPermissionsFlow()");
        var readPermissions = this.GetReadPermissions(this.LoginPermissions);

        this.Manager.LoginWithReadPermissions(readPermissions, successResult =>
        {
            this.OnSuccessPermissionFlowLogin(successResult, onLoginCompleteCallback);
        }, failReason =>
        {
            // FB.LogInWithReadPermissions is DONE with some error OR
            // token is not valid OR
            // failed to connect

            this.OnFailedPermissionFlowLogin(null, failReason, onLoginCompleteCallback);

        });
    }

    /// <summary>
    /// Re-validates an existing token with the manager; any failure here is not reported to the
    /// caller but turned into a logout and a fresh permission-flow login through
    /// OnFailedAccessTokenFlowLogin.
    /// </summary>
    private void LoginWithAccessTokenFlow(AccessToken accessToken, Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback)
    {
        Debugger.Log("[PirateKingsFacebook]::LoginWithAccessTokenFlow()");
        this.Manager.LoginWithAccessToken(accessToken, result =>
        {
            this.OnSuccessAccessTokenFlowLogin(result, onLoginCompleteCallback);
        }, failReason =>
        {
            this.OnFailedAccessTokenFlowLogin(failReason, onLoginCompleteCallback);
        });
    }

    /// <summary>
    /// Polls once per frame; the loop ends when OnInitializedSuccess or OnInitializedFail clears
    /// the flag.
    /// </summary>
    private IEnumerator WaitForEndOnInitializationAndCallLogin(Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback, bool isFriendsPermissionsRequired)
    {
        while (this._isInInitializationState)
        {
            yield return null;
        }

        this.Login(onLoginCompleteCallback, isFriendsPermissionsRequired);
    }

    #endregion

    #region Logout

    /// <summary>
    /// Asks the manager to end the session; the callback gets true after local state is cleared, or
    /// false if the manager reports a failure, in which case both cached results are kept.
    /// </summary>
    public void Logout(Action<bool> callback)
    {
        this.Manager.LogOut(() =>
        {
            this.OnLogoutSuccess(callback);
        }, (reason, errorMessage) =>
        {
            this.OnLogoutFailed(reason, errorMessage, callback);
        });
    }

    private void OnLogoutSuccess(Action<bool> callback)
    {
        this.LogSuccess("Logout", string.Empty);

        // Clearing the login result makes IsLoggedIn false regardless of the SDK, so
        // WaitForLoggedOut ends its loop on its first check.
        this._lastLoginResult = null;
        this._lastFullUserData = null;

        this.CoroutineService.StartCoroutine(WaitForLoggedOut(callback));
    }

    /// <summary>
    /// Defers the callback until IsLoggedIn is false, checking once per frame; a null callback is
    /// simply skipped.
    /// </summary>
    private IEnumerator WaitForLoggedOut(Action<bool> callback)
    {
        while (this.IsLoggedIn)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback(true);
        }
    }

    private void OnLogoutFailed(FacebookSdkCallFailReason failReason, string message, Action<bool> callback)
    {
        if (callback != null)
        {
            callback(false);
        }
    }

    #endregion

    #region Currency

    /// <summary>
    /// Reads the user's currency through a Graph call; the callback receives the parsed currency,
    /// or null on a manager failure, an invalid result, an unparsable body or a body without a
    /// currency field.
    /// </summary>
    public void GetCurrencyData(Action<FacebookCurrency> callback)
    {
        Manager.ApiCall(CURRENCY_API_REQUEST, HttpMethod.GET, successResult =>
        {
            OnCurrencyResponseSuccess(successResult, callback);
        }, (failReason, errorMessage) =>
        {
            OnCurrencyResponseFailed(failReason, errorMessage, callback);
        });
    }

    /// <summary>
    /// Each bad case reuses OnCurrencyResponseFailed: a null result or a missing currency is
    /// reported as ResponseIsInvalid, and an exception while deserializing becomes
    /// ErrorParsingFacebookResponse with the exception message.
    /// </summary>
    private void OnCurrencyResponseSuccess(FacebookSdkApiCallResult currencyResponseResult, Action<FacebookCurrency> callback)
    {
        if (currencyResponseResult == null)
        {
            this.OnCurrencyResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE, callback);
            return;
        }

        if (!currencyResponseResult.IsValid)
        {
            this.OnCurrencyResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, currencyResponseResult.ErrorMessage, callback);
            return;
        }

        try
        {
            var response = JsonUtil.Deserialize<FacebookCurrencyResponse>(currencyResponseResult.RawResult);
            // A null deserialization result is folded into the missing-currency case below.
            var fbCurrency = response != null ? response.Currency : null;

            if (fbCurrency == null)
            {
                this.OnCurrencyResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE, callback);
                return;
            }

            this.LogSuccess("Currency", currencyResponseResult);

            callback.SafeInvoke(fbCurrency);
        }
        catch (Exception ex)
        {
            this.OnCurrencyResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, ex.Message, callback);
        }
    }

    /// <summary>
    /// Logs the failure and hands null to the callback, which is how callers tell failure from
    /// success.
    /// </summary>
    private void OnCurrencyResponseFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<FacebookCurrency> callback)
    {
        this.LogFail(errorMessage);
        if (callback != null)
        {
            callback(null);
        }
    }
    #endregion

    #region Friends

    /// <summary>
    /// Linear scan over PlayingFriendsIds, which allocates a new id array from the full user data
    /// on every call; false when no friend data is loaded.
    /// </summary>
    public bool HasPlayingFriendWithId(string scopedId)
    {
        var result = false;
        foreach (var playerFriendId in this.PlayingFriendsIds)
        {
            if (playerFriendId.Equals(scopedId))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same scan over the invitable friend ids, with the same allocation per call and false when no
    /// such data is loaded.
    /// </summary>
    public bool HasInvitableFriendWithId(string scopedId)
    {
        var result = false;
        foreach (var invitableFriendId in this.InvitableFriendIds)
        {
            if (invitableFriendId.Equals(scopedId))
            {
                result = true;
                break;
            }
        }

        return result;

    }

    /// <summary>
    /// Counts only friends who play; invitable friends are not friends by this test.
    /// </summary>
    public bool IsFriend(string scopedId)
    {
        return this.HasPlayingFriendWithId(scopedId);
    }

    public bool IsFriendsPermissionGranted { get { return this.GetIsFriendsPemissionGranted(); } }

    /// <summary>
    /// False before any login and after logout; otherwise reads the granted permissions of the last
    /// stored login result, which AskForFriendsPermission may replace.
    /// </summary>
    private bool GetIsFriendsPemissionGranted()
    {
        if (_lastLoginResult == null)
        {
            return false;
        }

        return _lastLoginResult.GrantedPermissions.IsPermissionGranted(FacebookPermissionName.user_friends);
    }

    /// <summary>
    /// Final step of every successful login chain: picks the query by the current friends grant,
    /// stores the parsed profile and then reports success through the login callback.
    /// </summary>
    private void RequestFullUserData(Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        var meRequest = this.IsFriendsPermissionGranted ? ME_FULL_DATA_API_REQUEST : ME_FULL_DATA_NO_FRIENDS_API_REQUEST;

        Manager.ApiCall(meRequest, HttpMethod.GET, successResult =>
        {
            // The friends flag is read again when the response arrives and passed into the stored
            // data.
            this.OnFullUserDataResponseSuccess(successResult, this.IsFriendsPermissionGranted, callback);
        }, (failReason, errorMessage) =>
        {
            this.OnFullUserDataResponseFailed(failReason, errorMessage, callback);
        });
    }

    /// <summary>
    /// Rejects a null result, an invalid result, an unparsable body and a thrown exception, in that
    /// order; only a parsed body replaces _lastFullUserData, so a failure keeps the previous
    /// profile.
    /// </summary>
    private void OnFullUserDataResponseSuccess(FacebookSdkApiCallResult fullUserResponseResult, bool friendsPermissionGranted, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        if (fullUserResponseResult == null)
        {
            this.OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL, callback);
            return;
        }

        if (!fullUserResponseResult.IsValid)
        {
            this.OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, fullUserResponseResult.ErrorMessage, callback);
            return;
        }

        try
        {
            var fullData = JsonUtil.Deserialize<FacebookFullUserDataResponse>(fullUserResponseResult.RawResult);

            if (fullData == null)
            {
                var errorMessage = string.Format("{0} : {1}", ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE, fullUserResponseResult.RawResult);
                this.OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, errorMessage, callback);
                return;
            }

            // Records in the stored data whether the friends grant was present when the response
            // arrived.
            fullData.SetFriendsPermissionGranted(friendsPermissionGranted);

            this._lastFullUserData = fullData;

            this.LogSuccess("Full User Data", fullUserResponseResult);

            // This is where the whole login chain reports success as (true, empty message, None).
            callback.SafeInvoke(true, string.Empty, FacebookSdkCallFailReason.None);
        }
        catch (Exception ex)
        {
            this.OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, ex.Message, callback);
        }
    }

    /// <summary>
    /// Logs and reports the failure; the login result is left in place, so IsLoggedIn can be true
    /// while the profile and friend properties are still empty.
    /// </summary>
    private void OnFullUserDataResponseFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        this.LogFail(errorMessage);
        callback.SafeInvoke(false, errorMessage, failReason);
    }

    /// <summary>
    /// Builds one texture atlas of the user's and playing friends' pictures and stores it in
    /// FriendsAtlas before calling back. Slot 0 belongs to the user when full data exists, and
    /// friend i goes to slot i + 1; with full data and three friends there are four slots and the
    /// third friend lands in slot 3.
    /// </summary>
    public void BuildUserAndFriendsAvatarsAtlas(Action callback)
    {
        var scopedFriends = this.PlayingFriends;
        var hasUserFullData = this._lastFullUserData != null;

        // init
        var userIdAdd = hasUserFullData ? 1 : 0;
        // The user's slot is reserved whenever full data exists, even if the picture check below
        // fails, in which case that slot keeps a null id and url.
        var atlasTexturesCount = (scopedFriends == null ? 0 : scopedFriends.Count) + userIdAdd;

        // [START]:: Create two arrays:
        // - Texture references (URLs); (Array positions)
        // - Texture names (FB ids); (Array positions)
        // After this step we can sure that URL in array and NAME (FB id) in 
        // another array are on same array positions
        var friendIds = new string[atlasTexturesCount];
        var requestUrls = new string[atlasTexturesCount];
        var cachedTextureNames = new string[atlasTexturesCount];

        if (hasUserFullData && this._lastFullUserData.PictureData != null && this._lastFullUserData.PictureData.Data != null)
        {
            // add own data
            var pictureData = this._lastFullUserData.PictureData.Data;
            // The user's scoped id keys slot 0, so GetPictureRect finds the user's own picture
            // under ScopedUserId.
            ParsePictureDataToAtlasArrays(friendIds, requestUrls, 0, this.ScopedUserId, pictureData);
        }

        if (scopedFriends != null)
        {
            // add friends data
            for (int i = 0; i < scopedFriends.Count; i++)
            {
                var friend = scopedFriends[i];

                if (friend == null)
                {
                    continue;
                }

                // The index is shifted by userIdAdd so friends never overwrite the user's slot.
                ParsePictureDataToAtlasArrays(friendIds, requestUrls, i + userIdAdd, friend.ScopedId, friend.PictureData.Data);
            }
        }

        // transform loaded id array to unique names (ID.png)
        for (int k = 0; k < friendIds.Length; k++)
        {
            // Cache names are built from the id in the same slot, so url, id and name stay paired
            // by index for the texture cache.
            cachedTextureNames[k] = friendIds[k] + ".png";
        }

        // [END]:: Create two arrays:
        // - Texture references (URLs); (Array positions)
        // - Texture names (FB ids); (Array positions)

        var texturesShader = FacebookSettings.FacebookFriendsShader;

        // The texture cache gets parallel url and name arrays; when loading ends the callback
        // turns the textures into an atlas keyed by friendIds and stores it before invoking the
        // caller's callback.
        CoroutineService.StartCoroutine(JellyTextureCacheManager.GetTextures(requestUrls, cachedTextureNames, (texturesLoadData) =>
        {
            // load atlas and call back
            var textureAtlas = ProcceedLoadedTextures(texturesLoadData, friendIds, texturesShader);
            FriendsAtlas = textureAtlas;

            callback.SafeInvoke();

        }, 10f, this.DefaultFacebookProfile, true, 1));
    }

    /// <summary>
    /// Collects the non-null loaded textures in order and, when the id array is no longer than the
    /// texture array, the id at the same index as each kept texture, skipping null or empty ids.
    /// </summary>
    private JBTextureAtlas ProcceedLoadedTextures(TexturesLoadData loadedTextures, string[] friendIds, Shader texturesShader)
    {
        var validTexturesList = new List<Texture2D>();
        var validKeys = new List<string>();
        for (int i = 0; i < loadedTextures.Textures.Length; i++)
        {
            if (loadedTextures.Textures[i] != null)
            {
                validTexturesList.Add(loadedTextures.Textures[i]);

                if (friendIds != null && friendIds.Length <= loadedTextures.Textures.Length)
                {
                    var friendId = friendIds[i];

                    if (string.IsNullOrEmpty(friendId))
                    {
                        continue;
                    }

                    // add new FB key, because this is our seed!!! Dont change this!
                    validKeys.Add(friendIds[i]);
                }
            }
        }

        // The atlas receives the collected keys and textures as two arrays; GetPictureRect later
        // looks rectangles up by these keys.
        var atlas = new JBTextureAtlas(validKeys.ToArray(), validTexturesList.ToArray(), texturesShader);

        return atlas;
    }

    /// <summary>
    /// Fills one slot of the parallel arrays: an out-of-range index, null arrays or an empty id
    /// leave the slot untouched, and a missing or silhouette picture stores the id with a null url.
    /// </summary>
    private void ParsePictureDataToAtlasArrays(string[] keys, string[] urls, int index, string id, FacebookPictureData pictureData)
    {
        if (keys == null || urls == null || keys.Length <= index || urls.Length <= index || string.IsNullOrEmpty(id))
        {
            return;
        }

        keys[index] = id;

        if (pictureData == null || pictureData.IsSilhouette)
        {
            urls[index] = null;
        }
        else
        {
            urls[index] = pictureData.URL;
        }
    }

    #endregion

    #region FacebookLogin
    /// <summary>
    /// Checks a token-flow login: a canceled result, a missing token and an invalid result go to
    /// the logout-and-retry path; a declined critical permission revokes, logs out and fails;
    /// otherwise the result is stored and full data is requested without asking for publish
    /// permissions.
    /// </summary>
    private void OnSuccessAccessTokenFlowLogin(FacebookSdkLoginResult loginResult, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        if (loginResult.Canceled)
        {
            this.OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason.LoginCanceled, callback);
            return;
        }

        if (loginResult.AccessToken == null)
        {
            this.OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason.LoginCanceled, callback);
            return;
        }

        // result is invalid - 
        if (!loginResult.IsValid)
        {
            this.OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason.LoginResultIsInvalid, callback);
            return;
        }

        if (IsOneOfCriticalPermissionDeclined(loginResult))
        {
            Debug.Log("There is declined permissions. Doing: RevokeLogin -> Logout -> Login");

            // Clears the saved publish-ask flag for the id returned by UserId, which reads the
            // stored login result because the new result has not been stored at this point.
            ResetWasAskedForPublishPermissions(this.UserId);

            // Revoke, then logout, then the failure report run strictly in sequence; the revoke
            // and logout outcomes are ignored, and logout clears both cached results before the
            // caller hears CriticalPermissionNotGranted.
            this.Manager.RevokeLogin(revokeResult =>
            {
                this.Logout(logoutResult =>
                {
                    this.OnFailedPermissionFlowLogin(null, FacebookSdkCallFailReason.CriticalPermissionNotGranted, callback);
                });
            });
        }
        else
        {
            // login ok!
            this._lastLoginResult = loginResult;
            this.LogSuccess("OnSuccessAccessTokenFlowLogin", loginResult);


            this.RequestFullUserData(callback);
        }
    }

    /// <summary>
    /// The fail reason is dropped: the session is logged out and the same callback is handed to the
    /// permission flow, so the caller gets one final result from that second attempt.
    /// </summary>
    private void OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason failReason, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        // LoginWithPermissions flow is cleaner. Let's login

        this.Logout(isLogout =>
        {
            this.LoginWithPermissionsFlow(callback);
        });
    }

    /// <summary>
    /// Checks a permission-flow login: cancel and invalid results fail immediately, missing
    /// critical read permissions revoke and log out before failing, and an accepted result is
    /// stored before the optional publish request.
    /// </summary>
    private void OnSuccessPermissionFlowLogin(FacebookSdkLoginResult loginResult, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        this.LogSuccess("OnSuccessPermissionFlowLogin", loginResult);

        if (loginResult.Canceled)
        {
            this.OnFailedPermissionFlowLogin(loginResult, FacebookSdkCallFailReason.LoginCanceled, callback);
            return;
        }

        if (!loginResult.IsValid)
        {
            this.OnFailedPermissionFlowLogin(loginResult, FacebookSdkCallFailReason.LoginResultIsInvalid, callback);
            return;
        }

        // Uses the granted list, unlike the token flow, which inspects the declined list through
        // IsOneOfCriticalPermissionDeclined.
        if (this.IsAllCriticalReadPermissionsGranted(loginResult) == false)
        {
            Debugger.Log("There is declined permissions. Doing: RevokeLogin -> Logout -> Login");

            this.Manager.RevokeLogin(revokeResult =>
            {
                this.Logout(logoutResult =>
                {
                    this.OnFailedPermissionFlowLogin(null, FacebookSdkCallFailReason.CriticalPermissionNotGranted, callback);
                });
            });
        }
        else
        {
            // read permissions are OK -> ask for write permissions if needed

            this._lastLoginResult = loginResult;

            this.LogSuccess("OnSuccessPermissionFlowLogin", loginResult);

            this.AskForWritePermissionsIfNecessary(callback);
        }
    }

    /// <summary>
    /// Single failure exit of the login chain: builds the message from the reason, the login
    /// result's error and a fixed placeholder for the raw result, logs it, clears both cached
    /// results and reports (false, message, reason).
    /// </summary>
    private void OnFailedPermissionFlowLogin(FacebookSdkLoginResult loginResult, 
                                             FacebookSdkCallFailReason failReason, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        var additionalErrorMessage = loginResult == null ? string.Empty : loginResult.ErrorMessage;
        var additionalRawResult = loginResult == null ? string.Empty : "[hidden]";

        // With no login result and reason LoginCanceled this gives "Facebook login failed. Reason:
        // LoginCanceled; Error: ; RawResult: ".
        var systemErrorMessage = string.Format(ERROR_STRING_FACEBOOK_LOGIN_FAILED_TEMPLATE, failReason, additionalErrorMessage, additionalRawResult);
        this.LogFail(systemErrorMessage);

        this._lastLoginResult = null;
        this._lastFullUserData = null;

        callback.SafeInvoke(false, systemErrorMessage, failReason);
    }

    /// <summary>
    /// Returns the string names of declined permissions whose names match a critical requested
    /// permission; a name is added once per match, so duplicates in either list produce repeated
    /// entries.
    /// </summary>
    private IList<string> GetCriticalDeclinedPermissions(IList<FacebookPermission> declinedPermissions, IList<FacebookRequestedPermission> criticalRequestedPermissions)
    {
        var result = new List<string>();

        foreach (var declinedPermission in declinedPermissions)
        {
            foreach (var criticalPermission in criticalRequestedPermissions)
            {
                if (declinedPermission.PermissionName == criticalPermission.Name)
                {
                    // permissions name to string name mapper 
                    var permissionName = FacebookPermissions.PermissionNameToPermissionNameString[declinedPermission.PermissionName];
                    result.Add(permissionName);
                }
            }
        }

        return result;
    }
    #endregion

    #region AskForFriendsPermission

    /// <summary>
    /// Asks for user_friends on an existing session; when it is already granted the callback gets
    /// (false, FriendsPermissionAlreadyGranted) without any SDK call.
    /// </summary>
    public void AskForFriendsPermission(Action<bool, FacebookSdkCallFailReason> callback)
    {
        if (IsFriendsPermissionGranted)
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.FriendsPermissionAlreadyGranted);
            return;
        }

        this.Manager.LoginWithReadPermissions(new FacebookRequestedPermission[] { FRIENDS_PERMISSION }, result =>
        {
            this.OnAskForFriendsPermissionSuccess(result, callback);
        }, fail =>
        {
            this.OnAskForFriendsPermissionFail(fail, callback);
        });
    }

    /// <summary>
    /// Cancel, an invalid result and a missing user_friends grant each report failure; only a
    /// result that contains the grant replaces the stored login result.
    /// </summary>
    private void OnAskForFriendsPermissionSuccess(FacebookSdkLoginResult loginResult, Action<bool, FacebookSdkCallFailReason> callback)
    {
        this.LogSuccess("OnAskForFriendsPermissionSuccess", loginResult);

        if (loginResult.Canceled)
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.LoginCanceled);
            return;
        }

        if (!loginResult.IsValid)
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.LoginResultIsInvalid);
            return;
        }

        if (!loginResult.GrantedPermissions.IsPermissionGranted(FacebookPermissionName.user_friends))
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.FriendsPermissionWasNotGranted);
            return;
        }

        // After this IsFriendsPermissionGranted is true, but the friend lists stay as loaded until
        // full user data is requested again through the login chain.
        this._lastLoginResult = loginResult;


        callback.SafeInvoke(true, FacebookSdkCallFailReason.None);
    }

    /// <summary>
    /// Logs and forwards the manager's reason unchanged.
    /// </summary>
    private void OnAskForFriendsPermissionFail(FacebookSdkCallFailReason failReason, Action<bool, FacebookSdkCallFailReason> callback)
    {
        this.LogFail("[PirateKingsFacebook]::OnAskForFriendsPermissionFail> Fail reason" + failReason);
        callback.SafeInvoke(false, failReason);
    }


    #endregion

    #region AskForWritePermissionsIfNecessary
    /// <summary>
    /// Decides whether to ask for publish permissions after a successful read login. Already
    /// granted, the iOS 9 opt-out and a previously refused ask all skip straight to
    /// RequestFullUserData; otherwise the publish request is sent, and both its outcomes also
    /// continue to RequestFullUserData.
    /// </summary>
    private void AskForWritePermissionsIfNecessary(Action<bool, string, FacebookSdkCallFailReason> callback)
    {   
        // it means it has already login filled - no need to waste time for it.
        // But we need a full user data call
        var hasAlreadyAllWritePermissions = this.HasAlreadyAllPublishPermissions(_lastLoginResult);
        if (hasAlreadyAllWritePermissions)
        {
            this.RequestFullUserData(callback);
            return;
        }

        // devices with 9+ and user selects to skip run same process on 9-
        if (this._runOnIos9OrNewer && !this._shouldRequestPublishPermissionOnIos9)
        {
            this.RequestFullUserData(callback);
            return;
        }


        // Android devices always request publish permissions.
        // Devices with 8 and less demands to be requesting publish permission. But because some strange fail on some of them 
        // we will not send this request after first time.

        // it means user has been asked for publish permissions and has most probably status CANCEL request at this time on server.

        if (SaveManager.WasAskedForPublishPermissions(this.UserId) == true && SaveManager.DidUserGivePublishPermissions(this.UserId) == false)
        {

            this.RequestFullUserData(callback);
            return;
        }

        // and now, at last - request missing publish permissions.
        var writePermissions = this.GetPublishPermissions(this.LoginPermissions);
        this.Manager.LoginWithPublishPermissions(writePermissions, successResult =>
        {
            this.OnWritePermissionsSuccess(successResult, callback);
        }, failReason =>
        {
            this.OnWritePermissionsFailed(failReason, callback);
        });
    }

    /// <summary>
    /// Invite state shared between SendInviteToFriends and its result handlers:
    /// _currentInvitedUsers holds the ids not yet sent and _batchIds the batch in flight, so a
    /// second invite started before the first finishes overwrites both.
    /// </summary>
    private string[] _currentInvitedUsers;
    private string[] _batchIds;


    /// <summary>
    /// Request Send Invite
    /// </summary>
    public void SendInviteToFriends(string[] friendIds, Action<bool, string, string[], string> callback)
    {
        ArgumentValidator.AssertNotNull(callback, "callback");

        if (friendIds.IsNullOrEmpty())
        {
            callback(false, string.Empty, null, "cannot send invite request - friends ids are null or empty");
            return;
        }

        _currentInvitedUsers = friendIds;

        // Exactly 50 ids take this branch too, leaving an empty remainder, so the success handler
        // finishes after that one batch.
        if (_currentInvitedUsers.Length >= MAX_INVITE_IDS_AMOUNT)
        {
            _batchIds = new string[MAX_INVITE_IDS_AMOUNT];

            Array.Copy(_currentInvitedUsers, 0, _batchIds, 0, MAX_INVITE_IDS_AMOUNT);

            var minusIds = new string[_currentInvitedUsers.Length - MAX_INVITE_IDS_AMOUNT];

            Array.Copy(_currentInvitedUsers, MAX_INVITE_IDS_AMOUNT, minusIds, 0, _currentInvitedUsers.Length - MAX_INVITE_IDS_AMOUNT);

            _currentInvitedUsers = minusIds;

        }
        else if (_currentInvitedUsers.Length > 0)
        {
            _batchIds = new string[_currentInvitedUsers.Length];

            Array.Copy(_currentInvitedUsers, 0, _batchIds, 0, _currentInvitedUsers.Length);

            _currentInvitedUsers = new string[0];
        }
        else
        {
            callback(true, string.Empty, new string[0], string.Empty);
        }

        // The Open Graph object for the ask-for action comes from the stored server login
        // response.
        var objectId = LoginResponseContainer.LoginResponse.Variables.invite_open_graph_object_id;

        var request = new FacebookOGActionInviteRequest(OGActionType.ASKFOR, objectId, INVITE_REQUEST_MESSAGE, _batchIds, INVITE_REQUEST_TITLE, INVITE_REQUEST_DATA);

        this.LogInviteRequest(request);

        this.Manager.SendOGActionInvite(request, successResult =>
        {
            this.OnSendInviteToFriendsSuccess(successResult, callback);
        }, (failReason, errorMessage) =>
        {
            this.OnSendInviteToFriendsFailed(failReason, errorMessage, callback);
        });

    }

    /// <summary>
    /// Turns a failed invite result into text, checking null first, then cancel, then the SDK
    /// error; a result with none of these gives the generic message.
    /// </summary>
    private string GetErrorFromFBResult(FacebookSdkAppRequestResult result)
    {
        if (result == null)
        {
            return "FB result is null";
        }

        if (result.Canceled)
        {
            return "FB user canceled the request - raw result:\n" + result.RawResult;
        }

        if (!String.IsNullOrEmpty(result.Error))
        {
            return "FB error result - " + result.Error + " raw result:\n" + result.RawResult;
        }

        return "FB unknown error";
    }

    /// <summary>
    /// A null, canceled or errored result counts as failure; earlier batches count as sent, so with
    /// 120 ids and a failing second batch the callback gets the 20 remaining ids followed by the 50
    /// of that batch.
    /// </summary>
    private void OnSendInviteToFriendsSuccess(FacebookSdkAppRequestResult result, Action<bool, string, string[], string> callback)
    {
        if (result == null || result.Canceled || !string.IsNullOrEmpty(result.Error))
        {
            var errorMessage = GetErrorFromFBResult(result);

            LogFail(errorMessage);

            var unSendedIdes = new List<string>(_currentInvitedUsers);
            unSendedIdes.AddRange(_batchIds);

            callback.Invoke(false, string.Empty, unSendedIdes.ToArray(), errorMessage);

        }
        else
        {
            // Each accepted batch is written to the trace log with its size.
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("User invited {0} friends", _batchIds.Length), "Main");


            this.LogSuccess("OnSendInviteToFriendsSuccess", result);

            if (_currentInvitedUsers.Length == 0)
            {
                callback(true, string.Empty, new string[0], string.Empty);
                return;
            }

            this.SendInviteToFriends(_currentInvitedUsers, callback);
        }

    }

    /// <summary>
    /// Manager-level failure: the unsent list is built as the remaining ids followed by the current
    /// batch, matching the order used in OnSendInviteToFriendsSuccess.
    /// </summary>
    private void OnSendInviteToFriendsFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, string[], string> callback)
    {
        var systemErrorMessage = "fail reason - " + (failReason) + " " + errorMessage;

        this.LogFail(systemErrorMessage);

        var unCalledFriends = new string[(_currentInvitedUsers.Length + _batchIds.Length)];

        Array.Copy(_currentInvitedUsers, unCalledFriends, _currentInvitedUsers.Length);
        Array.Copy(_batchIds, 0, unCalledFriends, _currentInvitedUsers.Length, _batchIds.Length);


        callback(false, string.Empty, unCalledFriends, systemErrorMessage);
    }


    /// <summary>
    /// Records the publish ask once per user: a canceled, empty or tokenless result saves false, a
    /// result with a token is stored and saves true, and an existing flag is never overwritten
    /// here. Both outcomes go on to RequestFullUserData.
    /// </summary>
    private void OnWritePermissionsSuccess(FacebookSdkLoginResult result, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        if (result == null || result.Canceled || result.AccessToken == null)
        {
            // one-time ask

            if (!SaveManager.WasAskedForPublishPermissions(this.UserId))
            {
                SaveManager.SaveWasAskedForPublishPermissions(this.UserId, false);
            }
        }
        else
        {
            this._lastLoginResult = result;

            // one-time ask

            if (!SaveManager.WasAskedForPublishPermissions(this.UserId))
            {
                SaveManager.SaveWasAskedForPublishPermissions(this.UserId, true);
            }
        }

        this.RequestFullUserData(callback);
    }


    /// <summary>
    /// A failed publish request does not fail the login; the chain continues with read permissions
    /// only.
    /// </summary>
    private void OnWritePermissionsFailed(FacebookSdkCallFailReason failReason, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        this.RequestFullUserData(callback);
    }
    #endregion

    #region Profile picture URL
    /// <summary>
    /// Loads a profile picture by scoped id; an empty id answers immediately with a failed load and
    /// no texture, and any other id goes through the memory texture cache with the default profile
    /// texture passed along.
    /// </summary>
    public void LoadProfilePictureForScopedId(string scopedId, Action<TextureLoadData> resultCallback)
    {
        if (string.IsNullOrEmpty(scopedId))
        {
            resultCallback.SafeInvoke(new TextureLoadData(false, null));
            return;
        }

        var requestURL = string.Format(PROFILE_PICTURE_URL_TEMPLATE, scopedId);
        JellyTextureMemoryCacheManager.GetTexture(requestURL, resultCallback, 15f, this.DefaultFacebookProfile, true);

    }
    #endregion

    #region IOS 9+ HACK
    /// <summary>
    /// Returns false, so _runOnIos9OrNewer stays false and the iOS 9 branch in
    /// AskForWritePermissionsIfNecessary is never taken.
    /// </summary>
    private bool IsIos9OrNewer()
    {
        return false;
    }

    private void ResetWasAskedForPublishPermissions(string userId)
    {
        SaveManager.ResetWasAskedForPublishPermissions(userId);
    }
    #endregion

    #region Post On Wall
    /// <summary>
    /// Copies the link, texts and picture into one wall-post request; action name and url default
    /// to empty strings and the callback may be omitted.
    /// </summary>
    public void PostOnWall(string friendId,
        string link, string linkName, string linkCaption, string linkDescription, string picture,
        string actionName = "", string actionUrl = "",
        Action<bool, string, string> callback = null)
    {
        var postOnWallRequest = new FacebookPostToWallRequest();

        postOnWallRequest.FriendId = friendId;

        postOnWallRequest.ActionName = actionName;
        postOnWallRequest.ActionUrl = actionUrl;

        postOnWallRequest.Link = link;
        postOnWallRequest.LinkName = linkName;
        postOnWallRequest.LinkCaption = linkCaption;
        postOnWallRequest.LinkDescription = linkDescription;
        postOnWallRequest.ImageUrl = picture;

        this.Manager.PostToWall(postOnWallRequest, successResult =>
        {
            this.OnPostOnWallSuccess(successResult, callback);
        }, (failReason, errorMessage) =>
        {
            this.OnPostOnWallFailed(failReason, errorMessage, callback);
        });
    }

    /// <summary>
    /// A null or invalid share result is reported as ResponseIsInvalid; a valid one gives the
    /// callback (true, post id, empty error).
    /// </summary>
    private void OnPostOnWallSuccess(FacebookSdkShareCallResult result, Action<bool, string, string> callback = null)
    {
        if (result == null)
        {
            this.OnPostOnWallFailed(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL, callback);
            return;
        }

        if (!result.IsValid)
        {
            this.OnPostOnWallFailed(FacebookSdkCallFailReason.ResponseIsInvalid, result.ErrorMessage, callback);
            return;
        }

        this.LogSuccess("Post On Wall", result);

        callback.SafeInvoke(true, result.PostId, string.Empty);
    }

    private void OnPostOnWallFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, string> callback = null)
    {
        this.LogFail(errorMessage);

        callback.SafeInvoke(false, string.Empty, errorMessage);
    }

    #endregion

    #region Post Open Graph
    /// <summary>
    /// Posts an action under the configured Open Graph namespace. Without every requested publish
    /// permission it returns without calling the callback, so callers waiting on it get no answer;
    /// parameters is enumerated for logging, so null throws.
    /// </summary>
    public void PostToOpenGraph(string actionType, Dictionary<string, string> parameters, Action<bool, string, string> callback = null)
    {
        if (this.HasAllPublishPermissions == false)
        {
            Debugger.Log("[PirateKingsFacebook::PostToOpenGraph()] Can't post to Open Graph. Client has no all publish permissions");
            return;
        }


        Debugger.Log("[PirateKingsFacebook::PostToOpenGraph()]. Parameters: ");

        foreach (var parameter in parameters)
        {
            Debugger.Log("Key=" + parameter.Key + ", Value=" + parameter.Value);
        }

        var package = PirateKingsClientMasterConfiguration.Instance.CurrentKeys.OpenGraphNamespace;

        var request = new FacebookPostOpenGraphRequest(package, actionType, parameters);

        this.Manager.PostOpenGraph(request, result =>
        {
            this.OnPostOpenGraphSuccess(result, callback);
        }, (failReason, errorMessage) =>
        {
            this.OnPostOpenGraphFail(failReason, errorMessage, callback);
        });
    }

    /// <summary>
    /// Reports success with empty id and error strings; the result body only reaches the log.
    /// </summary>
    private void OnPostOpenGraphSuccess(FacebookSdkApiCallResult result, Action<bool, string, string> callback)
    {
        this.LogSuccess("[Post Open Graph]", result);

        callback.SafeInvoke(true, string.Empty, string.Empty);
    }


    private void OnPostOpenGraphFail(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, string> callback)
    {
        this.LogFail(errorMessage);

        callback.SafeInvoke(false, string.Empty, errorMessage);
    }

    #endregion

    #region Report Event

    /// <summary>
    /// Forwards the event to the manager; only failures come back, and they are logged through
    /// LogFail.
    /// </summary>
    public void ReportFacebookEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        this.Manager.LogAppEvent(eventName, value, parameters, OnReportAppEventFailed);
    }

    public void ReportFacebookPurchase(float value, string currency, Dictionary<string, object> parameters = null)
    {
        this.Manager.LogPurchaseEvent(value, currency, parameters, OnReportAppEventFailed);
    }


    private void OnReportAppEventFailed(FacebookSdkCallFailReason failReason, string errorMessage)
    {
        this.LogFail(errorMessage);
    }

    #endregion

    #region WebBuy

    /// <summary>
    /// Starts a web payment for one unit of the product; a valid result goes to resultCallback, and
    /// a null result, an invalid result or a manager failure go to failCallback with a reason and
    /// message.
    /// </summary>
    public void BuyWebProduct(string productId, string requestId, Action<FacebookSdkPayApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> failCallback)
    {
        Manager.Web.Pay(productId, 1, requestId, null, null, null, null, result =>
        {
            this.OnBuyWebProductSuccess(result, resultCallback, failCallback);
        }, (failReason, errorMessage) =>
        {
            this.OnBuyWebProductFail(failReason, errorMessage, failCallback);
        });
    }

    private void OnBuyWebProductSuccess(FacebookSdkPayApiCallResult result, Action<FacebookSdkPayApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> failCallback)
    {
        if (result == null)
        {
            this.OnBuyWebProductFail(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL, failCallback);
            return;
        }

        if (!result.IsValid)
        {
            this.OnBuyWebProductFail(FacebookSdkCallFailReason.ResponseIsInvalid, result.ErrorMessage, failCallback);
            return;
        }

        this.LogSuccess("BuyWebProduct", result);

        resultCallback.SafeInvoke(result);
    }

    private void OnBuyWebProductFail(FacebookSdkCallFailReason reason, string errorMessage, Action<FacebookSdkCallFailReason, string> resultCallback)
    {
        this.LogFail(errorMessage);

        resultCallback.SafeInvoke(reason, errorMessage);
    }
    #endregion

    #region FriendsAtlas

    public JBTextureAtlas FriendsAtlas { get; private set; }
    /// <summary>
    /// Returns the atlas rectangle for a scoped id, or a zero Rect when the atlas has not been
    /// built or the id is not one of its keys; a missing atlas is also written to the trace log.
    /// </summary>
    public Rect GetPictureRect(string scopedId)
    {
        if (FriendsAtlas == null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("PirateKingsFacebook:: Friends Atlas is null", "Main");
            return new Rect();
        }

        return FriendsAtlas.GetRectByKey(scopedId) ?? new Rect();
    }
    #endregion

    #region Private Tools
    private void LogInviteRequest(FacebookAppInviteRequest request)
    {
        var message = string.Format("[PirateKingsFacebook::Invite] Data: {0}, Message: {1}, Title:{2}", request.Data, request.Message, request.Title);

        Debugger.Log(message);
    }

    /// <summary>
    /// Splits the requested set by action and returns its read part, used both for the login dialog
    /// and for the critical-permission check.
    /// </summary>
    private FacebookRequestedPermission[] GetReadPermissions(FacebookRequestedPermission[] permissions)
    {
        var requestPermissions = new FacebookRequestedPermissionScope(permissions);

        return requestPermissions.GetReadPermissionScope().ToArray();
    }

    /// <summary>
    /// Returns the publish part of the requested set, used for the publish request and for the
    /// all-publish-granted checks.
    /// </summary>
    private FacebookRequestedPermission[] GetPublishPermissions(FacebookRequestedPermission[] permissions)
    {
        var requestPermissions = new FacebookRequestedPermissionScope(permissions);

        return requestPermissions.GetPublishPermissionScope().ToArray();
    }

    /// <summary>
    /// Login results are logged with the placeholder "[hidden]" instead of their raw body; other
    /// results log RawResult.
    /// </summary>
    private void LogSuccess(string functionName, FacebookSdkResult result)
    {
        this.LogSuccess(functionName, result is FacebookSdkLoginResult ? "[hidden]" : result.RawResult);
    }

    private void LogSuccess(string functionName, string apiRawResult)
    {
        var message = string.Format("[PirateKingsFacebook]::Facebook SDK call success. [{0}]::>RawResult={1}", functionName, apiRawResult);

        Debugger.Log(message);
    }

    /// <summary>
    /// Logs at error level and records a Crashlytics custom exception carrying the current stack
    /// trace.
    /// </summary>
    private void LogFail(string failMessage)
    {
        Debugger.Log(failMessage, Debugger.LogLevelType.Error, null);
        Fabric.Crashlytics.Crashlytics.RecordCustomException("Facebook fail", failMessage, System.Environment.StackTrace);
    }

    /// <summary>
    /// Empty string unless a valid login result with an access token is stored.
    /// </summary>
    private string GetUserId()
    {
        if (this.IsLoginResultValid())
        {
            return this._lastLoginResult.AccessToken.UserId;
        }

        return string.Empty;
    }

    /// <summary>
    /// Joins first and last name with one space; with FirstName "Ann" and LastName "Lee" the result
    /// is "Ann Lee", and with no full data it is empty.
    /// </summary>
    private string GetUserFullName()
    {
        if (this.IsFullUserDataValid())
        {
            return string.Format("{0} {1}", _lastFullUserData.FirstName, _lastFullUserData.LastName);
        }

        return string.Empty;
    }

    private bool IsLoginResultValid()
    {
        return (this._lastLoginResult != null && this._lastLoginResult.IsValid && this._lastLoginResult.AccessToken != null);
    }



    private bool IsFullUserDataValid()
    {
        return (this._lastFullUserData != null);
    }

    /// <summary>
    /// True only when the full data, its playing-friends block and that block's array are all
    /// present; the invitable check below mirrors it.
    /// </summary>
    private bool IsPlayingFriendsDataValid()
    {
        return (this._lastFullUserData != null && this._lastFullUserData.PlayingFriends != null && this._lastFullUserData.PlayingFriends.Friends != null);
    }

     private bool IsInvitableFriendsDataValid()
    {
        return (this._lastFullUserData != null && this._lastFullUserData.InvitableFriends != null && this._lastFullUserData.InvitableFriends.Friends != null);
    }

    /// <summary>
    /// Builds a new array on every call, so callers can keep or change it without touching the
    /// stored data; empty when no friend data is loaded.
    /// </summary>
    private string[] GetPlayingFriendsIds()
    {
        var array = new string[0];

        if (this.IsFullUserDataValid() && this.IsPlayingFriendsDataValid())
        {
            array = new string[_lastFullUserData.PlayingFriends.Friends.Length];

            for (int i = 0; i < _lastFullUserData.PlayingFriends.Friends.Length; i++)
            {
                var friend = _lastFullUserData.PlayingFriends.Friends[i];

                array[i] = friend.ScopedId;
            }
        }

        return array;
    }

    private string[] GetInvitableFriendsIds()
    {
        var array = new string[0];

        if (this.IsFullUserDataValid() && this.IsInvitableFriendsDataValid())
        {
            array = new string[this._lastFullUserData.InvitableFriends.Friends.Length];

            for (int i = 0; i < this._lastFullUserData.InvitableFriends.Friends.Length; i++)
            {
                var friend = this._lastFullUserData.InvitableFriends.Friends[i];

                array[i] = friend.ScopedId;
            }
        }

        return array;
    }

    /// <summary>
    /// Copies the stored friends into a new list before wrapping it read-only, so later logins do
    /// not change collections already handed out.
    /// </summary>
    private ReadOnlyCollection<FacebookFriend> GetPlayingFriendsReadonly()
    {
        var list = new List<FacebookFriend>();

        if (this.IsPlayingFriendsDataValid())
        {
            list = new List<FacebookFriend>(_lastFullUserData.PlayingFriends.Friends);
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Null when no playing-friend data is loaded; otherwise the lookup is delegated to the stored
    /// friends block.
    /// </summary>
    public FacebookFriend GetPlayingFriendById(string playerId)
    {
        if (IsPlayingFriendsDataValid())
        {
            return _lastFullUserData.PlayingFriends.GetFriendById(playerId);
        }
        else
        {
            return null;
        }
    }

    private ReadOnlyCollection<FacebookFriend> GetInvitableFriendsReadonly()
    {
        var list = new List<FacebookFriend>();

        if (this.IsInvitableFriendsDataValid())
        {
            list = new List<FacebookFriend>(_lastFullUserData.InvitableFriends.Friends);
        }

        return list.AsReadOnly();
    }

    // Score Sum

    private SimplePlayer[] _friendsScores;

    /// <summary>
    /// Stores the array reference as given; FriendsScores returns the same array.
    /// </summary>
    public void SetFriendsScores(SimplePlayer[] friendsScore)
    {
        _friendsScores = friendsScore;
    }
    #endregion

    #region HasPublishPermissions
    /// <summary>
    /// it means that user session has got all publish permissions requested
    /// </summary>
    private bool HasAllPublishPermissions { get { return GetHasAllPublishPermissions(); } }

    /// <summary>
    /// False without a stored login or when the SDK reports no session; otherwise true only when
    /// every publish permission in LoginPermissions is granted, and true when that scope is empty.
    /// </summary>
    private bool GetHasAllPublishPermissions()
    {
        // result is invalid - 
        if (!this.IsLoggedIn || this._lastLoginResult == null)
        {
            return false;
        }

        var result = true;

        var grantedPermissions = this._lastLoginResult.GrantedPermissions;
        var requestedPublishPermissions = this.GetPublishPermissions(this.LoginPermissions);

        foreach (var requestedPermission in requestedPublishPermissions)
        {
            // There is no granted permission on scope - break

            if (!grantedPermissions.IsPermissionGranted(requestedPermission.Name))
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks the critical read permissions of LoginPermissions and stops at the first one missing
    /// from the granted list, logging its name; with the friends-required set, a login without
    /// user_friends fails here.
    /// </summary>
    private bool IsAllCriticalReadPermissionsGranted(FacebookSdkLoginResult loginResult)
    {
        // get permissions

        var allRequestedPermissions_r = this.GetReadPermissions(this.LoginPermissions);
        var allRequestedPermissionsScope_r = new FacebookRequestedPermissionScope(allRequestedPermissions_r);

        var scope = allRequestedPermissionsScope_r.GetCriticalReadPermissionScope();

        var result = true;

        foreach (var requestedPermission in scope)
        {
            // There is no granted permission on scope - break

            if (!loginResult.GrantedPermissions.IsPermissionGranted(requestedPermission.Name))
            {
                Debugger.Log("[PirateKingsFacebook]::>Critical permission declined: " + requestedPermission.Name);

                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Inspects the declined list instead of the granted one: true only when the SDK reports
    /// declines and at least one of them matches a critical permission of LoginPermissions.
    /// </summary>
    private bool IsOneOfCriticalPermissionDeclined(FacebookSdkLoginResult loginResult)
    {
        if (loginResult.HasDeclinedPermissions)
        {
            var permissionsScope = new FacebookRequestedPermissionScope(this.LoginPermissions);
            var criticalPermissions = permissionsScope.GetAllCriticalPermissions();
            var declinedCriticalPermissions = this.GetCriticalDeclinedPermissions(loginResult.DeclinedPermissions, criticalPermissions);

            var declinedCriticalPermissionsCount = declinedCriticalPermissions.Count;

            return declinedCriticalPermissionsCount > 0;
        }

        return false;
    }

    /// <summary>
    /// Same all-publish-granted check as GetHasAllPublishPermissions, applied to the given result,
    /// which AskForWritePermissionsIfNecessary passes as the stored login result.
    /// </summary>
    private bool HasAlreadyAllPublishPermissions(FacebookSdkLoginResult loginResponse)
    {
        if (!this.IsLoggedIn || loginResponse == null)
        {
            return false;
        }

        var result = true;

        var grantedPermissions = loginResponse.GrantedPermissions;
        var requestedPublishPermissions = this.GetPublishPermissions(this.LoginPermissions);

        foreach (var requestedPermission in requestedPublishPermissions)
        {
            if (!grantedPermissions.IsPermissionGranted(requestedPermission.Name))
            {
                result = false;
                break;
            }
        }

        return result;
    }

    #endregion

    /// <summary>
    /// Fetched from the service locator on every access rather than cached.
    /// </summary>
    private IFacebookManager Manager
    {
        get { return JellyServiceLocator.FacebookManager; }
    }

    #region Properties

    public Texture2D DefaultFacebookProfile
    {
        get
        {
            return this._defaultFacebookProfile;
        }
    }

    public void SetFacebookDefaultProfileTexture(Texture2D texture)
    {
        this._defaultFacebookProfile = texture;
    }

    /// <summary>
    /// Requires both a stored login result and an SDK session, so it turns false right after logout
    /// clears the result, even before the SDK itself updates.
    /// </summary>
    public bool IsLoggedIn
    {
        get
        {
            return this._lastLoginResult != null && this.Manager.IsLoggedIn;
        }
    }

    public bool IsInitialized
    {
        get
        {
            return this.Manager.IsInitialized;
        }
    }

    public string UserId
    {
        get { return GetUserId(); }
    }

    public string ScopedUserId
    {
        get
        {
            if (this.IsFullUserDataValid())
            {
                return this._lastFullUserData.ScopedId;
            }

            return string.Empty;
        }
    }

    public string UserFullName
    {
        get { return GetUserFullName(); }
    }

    public string Email
    {
        get
        {
            return this.IsFullUserDataValid() ? this._lastFullUserData.Email : string.Empty;
        }
    }

    public string[] PlayingFriendsIds
    {
        get { return GetPlayingFriendsIds(); }
    }

    public string[] InvitableFriendIds
    {
        get { return GetInvitableFriendsIds(); }
    }

    public string BusinesToken
    {
        get { return this.IsFullUserDataValid() ? this._lastFullUserData.BusinessToken : string.Empty; }
    }

    public string AccessTokenString
    {
        get
        {
            return this.IsLoginResultValid() ? this._lastLoginResult.AccessTokenString : string.Empty;
        }
    }

    public string FirstName
    {
        get
        {
            return this.IsFullUserDataValid() ? this._lastFullUserData.FirstName : string.Empty;
        }
    }

    public string LastName
    {
        get { return this.IsFullUserDataValid() ? this._lastFullUserData.LastName : string.Empty; }
    }

    public string ThirdPartyId
    {
        get
        {
            return this.IsFullUserDataValid() ? this._lastFullUserData.ThirdPartyId : string.Empty;
        }
    }

    /// <summary>
    /// Builds the id array on every read just to count it; InvitableFriendsCount gives the same
    /// number through a copied list.
    /// </summary>
    public int InvitableFriendsAmount
    {
        get { return this.InvitableFriendIds.Length; }
    }

    public int PlayingFriendsAmount
    {
        get { return this.PlayingFriendsIds.Length; }
    }

    public string Gender
    {
        get
        {
            return this.IsFullUserDataValid() ? this._lastFullUserData.Gender : string.Empty;
        }
    }

    public string Birthday
    {
        get
        {
            return this.IsFullUserDataValid() ? this._lastFullUserData.Birthday : string.Empty;
        }
    }

    public string Location
    {
        get
        {
            return this.IsFullUserDataValid() ? this._lastFullUserData.Location : string.Empty;
        }
    }

    /// <summary>
    /// Age bounds are empty when no full data or no age range is stored.
    /// </summary>
    public string MinAge
    {
        get
        {
            return this.IsFullUserDataValid() && this._lastFullUserData.AgeRangeData != null ? this._lastFullUserData.AgeRangeData.Min : string.Empty;
        }
    }

    public string MaxAge
    {
        get
        {
            return this.IsFullUserDataValid() && this._lastFullUserData.AgeRangeData != null ? this._lastFullUserData.AgeRangeData.Max : string.Empty;
        }
    }

    public ReadOnlyCollection<FacebookFriend> PlayingFriends
    {
        get { return GetPlayingFriendsReadonly(); }
    }

    public ReadOnlyCollection<FacebookFriend> InvitableFriends
    {
        get { return GetInvitableFriendsReadonly(); }
    }

    public int InvitableFriendsCount
    {
        get { return InvitableFriends.Count;  }
    }

    public SimplePlayer[] FriendsScores
    {
        get { return _friendsScores; }
    }

    #endregion
}
