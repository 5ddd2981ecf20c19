/*
 * Wraps an IFacebookSdkMediator behind one manager that serves both IFacebookManager and, through
 * Web, IFacebookWebInterface. Initialize must run first, because it is the only place _sdkMediator
 * is set. Most calls check IsInitialized and pass work to the mediator. When the check fails they
 * report SdkIsNotInitialized to the caller's failure callback and never reach the mediator.
 * Results come back only through the callbacks the caller supplies. The mediator's
 * UnityVisibilityChanged event is relayed through a private handler to this class's own event.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.Facebook.DataTypes.SdkCallResults;
using Facebook.Unity;

namespace MideRel.Facebook
{
    public class RalraFenManager : IFacebookManager, IFacebookWebInterface
    {
        /// <summary>
        /// Raised with the mediator's visibility flag unchanged, once Initialize has subscribed
        /// this instance to that mediator.
        /// </summary>
        public event Action<bool> UnityVisibilityChanged;

        private const string SDK_IS_NOT_INITIALIZED_ERROR_STRING = "Facebook SDK is not initialized";
        private const string OPEN_GRAPH_REQUEST_IS_NULL = "Open graph request is null";

        /// <summary>
        /// Null until Initialize runs, and replaced on every later Initialize call; the status
        /// properties read a null mediator as false.
        /// </summary>
        private IFacebookSdkMediator _sdkMediator;

        #region Properties

        /// <summary>
        /// Returns this same object, so web calls such as Pay share the mediator and state with the
        /// rest of the manager.
        /// </summary>
        public IFacebookWebInterface Web
        {
            get { return this; }
        }

        public bool IsInitialized
        {
            // The null test runs first, so these properties can be read safely before Initialize.
            get { return _sdkMediator != null && _sdkMediator.IsSdkInitialized; }
        }

        public bool IsLoggedIn
        {
            get { return _sdkMediator != null && _sdkMediator.IsLoggedIn; }
        }

        #endregion

        #region Events

        private void OnUnityVisibilityChanged(bool isVisible)
        {
            // The event is null when nobody has subscribed, so it is only invoked when there is at
            // least one handler.
            if (UnityVisibilityChanged != null)
            {
                UnityVisibilityChanged.Invoke(isVisible);
            }
        }

        #endregion

        #region IFacebookManager

        /// <summary>
        /// Forwards without the initialization check the other methods use, so Initialize must have
        /// been called first.
        /// </summary>
        public void RevokeLogin(Action<bool> callback)
        {
            _sdkMediator.RevokeLogin(callback);
        }

        public void LogOut(Action successCallback, Action<FacebookSdkCallFailReason, string> failedCallback)
        {
            // Reports failure only when the caller passed a failure callback; otherwise an
            // uninitialized call returns quietly.
            if (!IsInitialized)
            {
                if (failedCallback != null)
                {
                    failedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }

                return;
            }

            _sdkMediator.LogOut(successCallback, failedCallback);
        }

        public void LoginWithAccessToken(AccessToken accessToken, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            // The token is checked before initialization. A null token, or one with an empty
            // TokenString, reports AccessTokenIsEmpty even when the SDK is not initialized.
            if (accessToken == null || string.IsNullOrEmpty(accessToken.TokenString))
            {
                loginFailedCallback.SafeInvoke(FacebookSdkCallFailReason.AccessTokenIsEmpty);
                return;
            }
            if (!IsInitialized)
            {
                loginFailedCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized);
                return;
            }

            // The mediator checks the token and answers with granted and declined permissions plus
            // an error flag. The SDK's current token changes only inside this callback.
            _sdkMediator.IsAccessTokenSyncronized(accessToken, (grantedPermissions, declinedPermissions, hasError) =>
            {
                if (hasError)
                {
                    // On error the SDK is left with no current access token, and the caller gets
                    // ApiCallException instead of the mediator's detail.
                    AccessToken.CurrentAccessToken = null;
                    loginFailedCallback.SafeInvoke(FacebookSdkCallFailReason.ApiCallException);
                    return;
                }
                // Making the supplied token current is what lets GetLoginResultForCurrentState and
                // later SDK calls see this login.
                AccessToken.CurrentAccessToken = accessToken;
                var loginResult = new FacebookSdkLoginResult(accessToken, grantedPermissions, declinedPermissions);
                loginSuccessCallback.SafeInvoke(loginResult);
            });
        }

        /// <summary>
        /// Read and publish logins share the same shape: forward when initialized, else report
        /// SdkIsNotInitialized if a failure callback exists.
        /// </summary>
        public void LoginWithReadPermissions(FacebookRequestedPermission[] loginPermissions, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            if (IsInitialized)
            {
                _sdkMediator.LoginWithReadPermissions(loginPermissions, loginSuccessCallback, loginFailedCallback);
            }
            else
            {
                if (loginFailedCallback != null)
                {
                    loginFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized);
                }
            }
        }

        public void LoginWithPublishPermissions(FacebookRequestedPermission[] publishPermissions, Action<FacebookSdkLoginResult> loginSuccessCallback, Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            if (IsInitialized)
            {
                _sdkMediator.LoginWithPublishPermissions(publishPermissions, loginSuccessCallback, loginFailedCallback);
            }
            else
            {
                if (loginFailedCallback != null)
                {
                    loginFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized);
                }
            }
        }

        /// <summary>
        /// Always installs a mediator: the caller's, if given, else a new
        /// DefaultFacebookSdkMediator. Event subscription happens before initialization, so
        /// visibility changes during startup are relayed. If the mediator already reports
        /// initialized, initializedCallback runs at once and the timeout and web options are not
        /// used.
        /// </summary>
        public void Initialize(Action initializedCallback,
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
                               IFacebookSdkMediator sdkMediator = null)
        {
            if (sdkMediator == null)
            {
                _sdkMediator = new DefaultFacebookSdkMediator();
            }
            else
            {
                _sdkMediator = sdkMediator;
            }
            // Removing the handler before adding it means repeated Initialize calls with the same
            // mediator attach exactly one handler.
            SubscribeToSdkMediatorEvents(_sdkMediator);

            if (IsInitialized)
            {
                if (initializedCallback != null)
                {
                    initializedCallback.Invoke();
                }
            }
            else
            {
                // The argument order differs from this method's: appId moves to the front.
                _sdkMediator.Initialize(appId, initializedCallback, initializeFailedCallback, timeoutCallback, timeout, cookie,
                                        logging, status, xfbml, frictionlessRequests, authResponse, jsSdkLocale);
            }
        }

        /// <summary>
        /// formData is optional and passed through as given, null included.
        /// </summary>
        public void ApiCall(string query, HttpMethod httpMethod, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback, IDictionary<string, string> formData = null)
        {
            if (IsInitialized)
            {
                _sdkMediator.ApiCall(query, httpMethod, resultCallback, apiCallFailedCallback, formData);
            }
            else
            {
                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }
            }
        }

        public void PostToWall(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFaildCallback)
        {
            if (IsInitialized)
            {
                _sdkMediator.PostToWall(request, resultCallback, apiCallFaildCallback);
            }
            else
            {
                if (apiCallFaildCallback != null)
                {
                    apiCallFaildCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }
            }
        }

        /// <summary>
        /// The request's null check comes before the initialization check, so a null request
        /// reports QueryIsEmpty even on an uninitialized SDK.
        /// </summary>
        public void PostOpenGraph(FacebookPostOpenGraphRequest request, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            var apiFailedCallbackIsInitialized = apiCallFailedCallback != null;
            if (request == null)
            {
                if (apiFailedCallbackIsInitialized)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.QueryIsEmpty, OPEN_GRAPH_REQUEST_IS_NULL);
                }
                return;
            }
            if (!IsInitialized)
            {
                if (apiFailedCallbackIsInitialized)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }
                return;
            }
            // Sent as a POST to the request's QueryBase with its Parameters as form data, through
            // this class's ApiCall, which repeats the initialization check.
            ApiCall(request.QueryBase, HttpMethod.POST, resultCallback, apiCallFailedCallback, request.Parameters);
        }

        public void SendAppInvite(FacebookAppInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            var apiFailedCallbackIsInitialized = apiCallFailedCallback != null;
            // A null invite request reports the same QueryIsEmpty reason and message text that
            // PostOpenGraph uses.
            if (request == null)
            {
                if (apiFailedCallbackIsInitialized)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.QueryIsEmpty, OPEN_GRAPH_REQUEST_IS_NULL);
                }
                return;
            }
            if (!IsInitialized)
            {
                if (apiFailedCallbackIsInitialized)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }
                return;
            }
            _sdkMediator.SendAppInvite(request, resultCallback, apiCallFailedCallback);
        }

        /// <summary>
        /// Follows the same order as SendAppInvite: request null check, then initialization, then
        /// the mediator.
        /// </summary>
        public void SendOGActionInvite(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            var apiFailedCallbackIsInitialized = apiCallFailedCallback != null;
            if (request == null)
            {
                if (apiFailedCallbackIsInitialized)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.QueryIsEmpty, OPEN_GRAPH_REQUEST_IS_NULL);
                }
                return;
            }
            if (!IsInitialized)
            {
                if (apiFailedCallbackIsInitialized)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }
                return;
            }
            _sdkMediator.SendOGActionInvite(request, resultCallback, apiCallFailedCallback);
        }

        /// <summary>
        /// value is nullable, so an event can be logged with no numeric value.
        /// </summary>
        public void LogAppEvent(string eventName, float? value, IDictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            if (!IsInitialized)
            {
                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback.Invoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                }

                return;
            }

            _sdkMediator.LogAppEvent(eventName, value, parameters, apiCallFailedCallback);
        }

        /// <summary>
        /// Forwards without an initialization check, so it needs Initialize to have run; parameters
        /// and failedCallback may be left null.
        /// </summary>
        public void LogPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null, Action<FacebookSdkCallFailReason, string> failedCallback = null)
        {
            _sdkMediator.LogPurchaseEvent(value, currency, parameters, failedCallback);
        }

        /// <summary>
        /// Returns null unless the SDK is both initialized and logged in. Otherwise it wraps the
        /// SDK's current access token, which LoginWithAccessToken may have set, with no permission
        /// lists.
        /// </summary>
        public FacebookSdkLoginResult GetLoginResultForCurrentState()
        {
            if (!IsInitialized)
            {
                return null;
            }

            if (!IsLoggedIn)
            {
                return null;
            }

            return new FacebookSdkLoginResult(AccessToken.CurrentAccessToken);
        }

        #endregion

        #region IFacebookWebInterface

        public void Pay(string productId,
                        int quantity = 1,
                        string requestId = null,
                        int? quantityMin = null,
                        int? quantityMax = null,
                        string pricepointId = null,
                        string testCurrency = null,
                        Action<FacebookSdkPayApiCallResult> resultCallback = null,
                        Action<FacebookSdkCallFailReason, string> failCallback = null)
        {
            // Needs a login as well as initialization, yet both failures report
            // SdkIsNotInitialized with the same message, so a logged-out caller sees that reason.
            if (!IsInitialized || !IsLoggedIn)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, SDK_IS_NOT_INITIALIZED_ERROR_STRING);
                return;
            }
            // The mediator takes requestId after the quantity bounds, unlike this method's
            // parameter order.
            _sdkMediator.CanvasPay(productId, quantity, quantityMin, quantityMax, requestId, pricepointId, testCurrency, resultCallback, failCallback);
        }

        #endregion

        #region Sdk Mediator Event Subscription

        private void SubscribeToSdkMediatorEvents(IFacebookSdkMediator sdkMediator)
        {
            sdkMediator.UnityVisibilityChanged -= OnUnityVisibillityChangedInternal;
            sdkMediator.UnityVisibilityChanged += OnUnityVisibillityChangedInternal;
        }

        #endregion

        #region Sdk Mediator Event Handling

        /// <summary>
        /// Private bridge, so the mediator's event can be subscribed and unsubscribed by a fixed
        /// method reference.
        /// </summary>
        private void OnUnityVisibillityChangedInternal(bool isVisible)
        {
            OnUnityVisibilityChanged(isVisible);
        }

        #endregion
    }
}
