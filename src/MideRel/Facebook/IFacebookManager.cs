/*
 * Declares the game-facing Facebook operations. Every operation is asynchronous and reports
 * through callbacks rather than return values, with success and failure going to separate
 * delegates. Failures always carry a FacebookSdkCallFailReason, and the graph, sharing, logout and
 * event calls add a message string. Web-only payment calls sit behind the Web property.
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
    /// The game's entry to the Facebook SDK: initialization, login, graph calls, sharing and app
    /// events, each reporting failures through a callback.
    /// </summary>
    public interface IFacebookManager
    {
        /// <summary>
        /// Canvas payments go through this object rather than through members of this interface.
        /// </summary>
        IFacebookWebInterface Web { get; }

        bool IsInitialized { get; }

        bool IsLoggedIn { get; }

        void RevokeLogin(Action<bool> callback);

        void LogOut(Action successCallback, Action<FacebookSdkCallFailReason, string> failedCallback);

        void LoginWithAccessToken(AccessToken accessToken, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback);

        void LoginWithReadPermissions(FacebookRequestedPermission[] loginPermissions, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback);

        void LoginWithPublishPermissions(FacebookRequestedPermission[] publishPermissions, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback);

        /// <summary>
        /// The timeout has its own callback, separate from the failure callback. The optional flags
        /// after appId follow the SDK's web initialization options, and sdkMediator defaults to
        /// null when no SDK layer is passed.
        /// </summary>
        void Initialize(Action initializedCallback,
                        Action<FacebookSdkCallFailReason> initializeFailedCallback,
                        Action timeoutCallback,
                        float timeout,
                        string appId,
                        bool cookie = true,
                        bool logging = true,
                        bool status = true,
                        bool xfbml = true,
                        bool frictionlessRequests = true,
                        string authResponse = null,
                        string jsSdkLocale = "en_US",
                        IFacebookSdkMediator sdkMediator = null);

        /// <summary>
        /// formData is optional; HttpMethod is the SDK's enum that selects GET, POST or DELETE.
        /// </summary>
        void ApiCall(string query, HttpMethod httpMethod, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback, IDictionary<string, string> formData = null);

        void PostToWall(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFaildCallback);

        void PostOpenGraph(FacebookPostOpenGraphRequest request, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback);

        void SendOGActionInvite(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback);

        /// <summary>
        /// value is nullable, so an event can be logged without a numeric value.
        /// </summary>
        void LogAppEvent(string eventName, float? value, IDictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback);

        /// <summary>
        /// Unlike the other calls, both the parameters and the failure callback are optional here.
        /// </summary>
        void LogPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null, Action<FacebookSdkCallFailReason, string> failedCallback = null);
    }
}
