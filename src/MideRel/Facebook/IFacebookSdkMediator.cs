/*
 * Declares the SDK layer that a manager can be given at initialization. It repeats the manager's
 * operations and adds what only this layer exposes: the visibility event, checking a stored access
 * token against the graph, app invites and canvas payment. Members share names and callback shapes
 * with the manager interface. Some parameter lists are ordered differently, though, so forwarding
 * calls must match arguments by name rather than by position.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.Facebook.DataTypes.SdkCallResults;

namespace MideRel.Facebook
{
    /// <summary>
    /// The thin layer over the SDK's static calls, replaceable for tests.
    /// </summary>
    public interface IFacebookSdkMediator
    {
        event Action<bool> UnityVisibilityChanged;

        bool IsSdkInitialized { get; }

        bool IsLoggedIn { get; }

        void RevokeLogin(Action<bool> callback);

        /// <summary>
        /// The callback gets (granted, declined, hasError) as the graph reports them for the token.
        /// </summary>
        void IsAccessTokenSyncronized(AccessToken localAccessToken, Action<string[], string[], bool> accessTokenSyncCallback);

        /// <summary>
        /// Read and publish logins take the same requested-permission array and callback shapes as
        /// the manager's login calls.
        /// </summary>
        void LoginWithReadPermissions(FacebookRequestedPermission[] loginPermissions, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback);

        void LoginWithPublishPermissions(FacebookRequestedPermission[] publishPermissions, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback);

        /// <summary>
        /// appId comes first here, while the manager's Initialize takes it after the timeout; the
        /// remaining options keep the same order and defaults.
        /// </summary>
        void Initialize(string appId, Action initializedCallback, Action<FacebookSdkCallFailReason> initializeFailedCallback, Action timeoutCallback, float timeout, bool cookie = true, bool logging = true, bool status = true, bool xfbml = true, bool frictionlessRequests = true, string authResponse = null, string jsSdkLocale = "en_US");

        void ApiCall(string query, HttpMethod httpMethod, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback, IDictionary<string, string> formData = null);

        void PostToWall(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFaildCallback);

        void SendAppInvite(FacebookAppInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback);

        void SendOGActionInvite(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback);

        void LogAppEvent(string eventName, float? value, IDictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback);

        void LogOut(Action successCallback, Action<FacebookSdkCallFailReason, string> failedCallback);

        void LogPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null, Action<FacebookSdkCallFailReason, string> failedCallback = null);

        /// <summary>
        /// Compared with IFacebookWebInterface.Pay, quantityMin and quantityMax come before
        /// requestId here, so a positional call copied from one to the other would shift its
        /// arguments.
        /// </summary>
        void CanvasPay(string productId, int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, Action<FacebookSdkPayApiCallResult> resultCallback = null, Action<FacebookSdkCallFailReason, string> failCallback = null);
    }
}
