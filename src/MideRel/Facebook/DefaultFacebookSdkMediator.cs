/*
 * Wraps the Facebook Unity SDK (the static FB calls) behind IFacebookSdkMediator, covering SDK
 * initialization, read and publish login, Graph API calls, feed sharing, app requests, app and
 * purchase events, logout and canvas payments. Most public methods first check input or a busy
 * flag and report a FacebookSdkCallFailReason through the fail callback, then hand off to a
 * private Internal method that makes the SDK call inside try/catch. An exception thrown while
 * starting an SDK call becomes ApiCallException, while the SDK's later asynchronous result is
 * wrapped, stored in the matching Current* property and passed to the result callback.
 * Initialization is guarded by IsInInitializationProcess and races a timeout coroutine against the
 * SDK's completion callback. The access-token check and login revocation are built on ApiCall
 * against the permissions endpoint.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using MideRel.Facebook.DataTypes;
using MideRel.Facebook.DataTypes.Json;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.Facebook.DataTypes.SdkCallResults;
using Facebook.Unity;

namespace MideRel.Facebook
{
    public class DefaultFacebookSdkMediator : IFacebookSdkMediator
    {
        /// <summary>
        /// Replaces any timeout of zero or less passed to Initialize, and is also the default of
        /// InitializeSdkInternal.
        /// </summary>
        private const float DEFAULT_TIMEOUT = 10f;

        private const string QUERY_IS_EMPTY_ERROR_STRING = "API Query is empty";
        private const string SHARE_REQUEST_IS_NULL_ERROR_STRING = "Share request is null";

        /// <summary>
        /// The {0} slot receives the raw token string; ApiCallInternal logs only the part before
        /// '?', so the token does not reach the log line.
        /// </summary>
        private const string ACCESS_TOKEN_SYNC_QUERY_FORMAT = "/me/permissions?access_token={0}";
        /// <summary>
        /// Sent with HttpMethod.DELETE by RevokeLogin.
        /// </summary>
        private const string REVOKE_LOGIN_QUERY = "/me/permissions";

        /// <summary>
        /// Stored by InitializeSdkInternal and run once by OnSdkInitComplete, which then clears it.
        /// </summary>
        private Action _initializedCallback;
        /// <summary>
        /// Handle of the pending init-timeout wait. It is set to null by whichever of
        /// OnSdkInitComplete and OnSdkInitTimeout runs first, so the other sees that no wait is
        /// pending.
        /// </summary>
        private UnityEngine.Coroutine _initTimeoutCoroutine;

        /// <summary>
        /// Set just before an FB login call and cleared in its callback or its catch block; while
        /// set, both login entry points refuse new logins.
        /// </summary>
        public bool IsInLoginProcess { get; private set; }

        /// <summary>
        /// The setter is public, so code outside this class can also clear the flag that Initialize
        /// checks.
        /// </summary>
        public bool IsInInitializationProcess { get; set; }

        /// <summary>
        /// Reads the SDK state on every access instead of caching it.
        /// </summary>
        public bool IsSdkInitialized { get { return FB.IsInitialized; } }

        public bool IsLoggedIn { get { return FB.IsLoggedIn; } }

        public event Action<bool> UnityVisibilityChanged;

        /// <summary>
        /// Result data of a last login action.
        /// </summary>
        public FacebookSdkLoginResult CurrentLoginResult { get; private set; }

        /// <summary>
        /// Result data of a last api call action.
        /// </summary>
        public FacebookSdkApiCallResult CurrentApiCallResult { get; private set; }

        /// <summary>
        /// Result data of a last share call action.
        /// </summary>
        public FacebookSdkShareCallResult CurrentShareCallResult { get; private set; }

        /// <summary>
        /// Result data of a last app request call action.
        /// </summary>
        public FacebookSdkAppRequestResult CurrentAppRequestResult { get; private set; }

        /// <summary>
        /// Seeds the login, share and app-request results with empty placeholders so those
        /// properties are non-null before the first call. CurrentApiCallResult is not seeded and
        /// stays null until the first ApiCall.
        /// </summary>
        public DefaultFacebookSdkMediator()
        {
            CurrentLoginResult = new FacebookSdkLoginResult();
            CurrentShareCallResult = new FacebookSdkShareCallResult(null);
            CurrentAppRequestResult = new FacebookSdkAppRequestResult(null);
        }

        private void OnUnityVisibilityChanged(bool isVisible)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            Action<bool> handler = UnityVisibilityChanged;
            if (handler != null)
            {
                handler(isVisible);
            }
        }

        /// <summary>
        /// Any Graph result the SDK delivers reports true, even one that carries an error. Only the
        /// ApiCall fail path, reached when starting the call throws, reports false.
        /// </summary>
        public void RevokeLogin(Action<bool> callback)
        {
            string query = REVOKE_LOGIN_QUERY;

            ApiCall(query, HttpMethod.DELETE,
                (FacebookSdkApiCallResult result) => {
                    callback.SafeInvoke<bool>(true);
                },
                (FacebookSdkCallFailReason failReason, string errorMessage) => {
                    callback.SafeInvoke<bool>(false);
                }
            );
        }

        /// <summary>
        /// The callback gets the granted names, the declined names and a failure flag. Every
        /// failure path reports (null, null, true).
        /// </summary>
        public void IsAccessTokenSyncronized(AccessToken localAccessToken, Action<string[], string[], bool> accessTokenSyncCallback)
        {
            string query = string.Format(ACCESS_TOKEN_SYNC_QUERY_FORMAT, localAccessToken.TokenString);

            ApiCall(query, HttpMethod.GET,
                (FacebookSdkApiCallResult result) => {
                    OnIsAccessTokenSyncronized(result, accessTokenSyncCallback);
                },
                (FacebookSdkCallFailReason failReason, string errorMessage) => {
                    accessTokenSyncCallback.SafeInvoke<string[], string[], bool>(null, null, true);
                }
            );
        }

        /// <summary>
        /// ApiCallInternal passes even errored Graph results to the success callback, so this
        /// method checks IsValid and Error itself before it trusts RawResult.
        /// </summary>
        private void OnIsAccessTokenSyncronized(FacebookSdkApiCallResult apiCallResult, Action<string[], string[], bool> accessTokenSyncCallback)
        {
            if (apiCallResult == null || !apiCallResult.IsValid || !string.IsNullOrEmpty(apiCallResult.Error))
            {
                accessTokenSyncCallback.SafeInvoke<string[], string[], bool>(null, null, true);
                return;
            }

            Debugger.Log("[DefaultFacebookSdkMediator]::OnIsAccessTokenSyncronized>" + apiCallResult.RawResult, Debugger.LogLevelType.Log);

            // The raw JSON from the permissions endpoint is read into a
            // FacebookPermissionCollection. Both lists below come from this one collection.
            var permissionCollection = JsonUtil.Deserialize<FacebookPermissionCollection>(apiCallResult.RawResult);

            var grantedPermissions = GetGrantedPermissions(permissionCollection);
            var declinedPermissions = GetDeclinedPermissions(permissionCollection);

            accessTokenSyncCallback.SafeInvoke<string[], string[], bool>(grantedPermissions, declinedPermissions, false);
        }

        private string[] ConvertPermissionCollectionToStringCollection(FacebookPermissionCollection permissionCollection)
        {
            var result = new List<string>();
            var isPermissionCollectionEmpty = permissionCollection == null || permissionCollection.Permissions == null || permissionCollection.Permissions.Length == 0;
            if (isPermissionCollectionEmpty)
            {
                return result.ToArray();
            }

            foreach (var p in permissionCollection.Permissions)
            {
                string permissionAsString = FacebookPermissions.PermissionNameToPermissionNameString[p.PermissionName];
                result.Add(permissionAsString);
            }

            return result.ToArray();
        }

        private string[] GetGrantedPermissions(FacebookPermissionCollection permissionsCollection)
        {
            return ExtractPermissionsByStatus(permissionsCollection, FacebookPermissionStatus.granted);
        }

        private string[] GetDeclinedPermissions(FacebookPermissionCollection permissionsCollection)
        {
            return ExtractPermissionsByStatus(permissionsCollection, FacebookPermissionStatus.declined);
        }

        /// <summary>
        /// Keeps entries whose Status equals the requested status, in response order, and maps each
        /// PermissionName through FacebookPermissions.PermissionNameToPermissionNameString. For
        /// example, entries marked granted, declined, granted give two granted names in their
        /// original order and one declined name.
        /// </summary>
        private string[] ExtractPermissionsByStatus(FacebookPermissionCollection permissionsCollection, FacebookPermissionStatus status)
        {
            var result = new List<string>();
            foreach (var p in permissionsCollection.Permissions)
            {
                if (p.Status == status)
                {
                    result.Add(FacebookPermissions.PermissionNameToPermissionNameString[p.PermissionName]);
                }
            }

            return result.ToArray();
        }

        public virtual void LoginWithReadPermissions(FacebookRequestedPermission[] loginPermissions,
            Action<FacebookSdkLoginResult> loginSuccessCallback,
            Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            // A second login while one is pending fails at once with AlreadyInProcessOfLogin and
            // does not reach the SDK.
            if (IsInLoginProcess)
            {
                if (loginFailedCallback != null)
                {
                    loginFailedCallback(FacebookSdkCallFailReason.AlreadyInProcessOfLogin);
                }
                return;
            }

            // The requested permissions are wrapped in a scope object, which the Internal method
            // turns into the string array the SDK takes.
            FacebookRequestedPermissionScope currentLoginPermissionScope = new FacebookRequestedPermissionScope(loginPermissions);
            LoginWithReadPermissionsInternal(currentLoginPermissionScope, loginSuccessCallback, loginFailedCallback);
        }

        public virtual void LoginWithPublishPermissions(FacebookRequestedPermission[] publishPermissions,
           Action<FacebookSdkLoginResult> loginSuccessCallback,
           Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            // Same busy guard as the read-permission login; both share the one IsInLoginProcess
            // flag.
            if (IsInLoginProcess)
            {
                if (loginFailedCallback != null)
                {
                    loginFailedCallback(FacebookSdkCallFailReason.AlreadyInProcessOfLogin);
                }
                return;
            }

            FacebookRequestedPermissionScope currentLoginPermissionScope = new FacebookRequestedPermissionScope(publishPermissions);
            LoginWithPublishPermissionsInternal(currentLoginPermissionScope, loginSuccessCallback, loginFailedCallback);
        }

        public void Initialize(string appId, Action initializedCallback, Action<FacebookSdkCallFailReason> initializeFailedCallback, Action timeoutCallback, float timeout, bool cookie = true, bool logging = true, bool status = true, bool xfbml = true, bool frictionlessRequests = true, string authResponse = null, string jsSdkLocale = "en_US")
        {
            // The flag is cleared in OnSdkInitComplete, or in OnSdkInitTimeout if the SDK has not
            // called back in time. Until then, a later Initialize call fails with
            // AlreadyInProcessOfInit.
            if (IsInInitializationProcess)
            {
                if (initializeFailedCallback != null)
                {
                    initializeFailedCallback(FacebookSdkCallFailReason.AlreadyInProcessOfInit);
                }
                return;
            }
            // The flag is raised before the SDK call, so a re-entrant Initialize made during
            // FB.Init is refused.
            IsInInitializationProcess = true;

            // A timeout of 0 or -5 becomes DEFAULT_TIMEOUT, while 3 stays 3.
            timeout = timeout > 0 ? timeout : DEFAULT_TIMEOUT;
            InitializeSdkInternal(appId, initializedCallback, timeoutCallback, timeout, cookie, logging, status, xfbml, frictionlessRequests, authResponse, jsSdkLocale);
        }

        public void ApiCall(string query, HttpMethod httpMethod, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback, IDictionary<string, string> formData = null)
        {
            // A null or empty query never reaches the SDK and is reported as QueryIsEmpty together
            // with QUERY_IS_EMPTY_ERROR_STRING.
            if (string.IsNullOrEmpty(query))
            {
                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback(FacebookSdkCallFailReason.QueryIsEmpty, QUERY_IS_EMPTY_ERROR_STRING);
                }
                return;
            }

            ApiCallInternal(query, httpMethod, resultCallback, apiCallFailedCallback, formData);
        }

        public void PostToWall(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFaildCallback)
        {
            // A null request is rejected here with RequestIsEmpty before PostToWallInternal would
            // read its fields.
            if (request == null)
            {
                if (apiCallFaildCallback != null)
                {
                    apiCallFaildCallback(FacebookSdkCallFailReason.RequestIsEmpty, SHARE_REQUEST_IS_NULL_ERROR_STRING);
                }
                return;
            }

            PostToWallInternal(request, resultCallback, apiCallFaildCallback);
        }

        public void SendAppInvite(FacebookAppInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            // There is no null check here. A null request makes SendAppInviteInternal throw inside
            // its try, which reports ApiCallException.
            SendAppInviteInternal(request, resultCallback, apiCallFailedCallback);
        }

        public void SendOGActionInvite(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            SendOGActionInviteInternal(request, resultCallback, apiCallFailedCallback);
        }

        public void LogAppEvent(string eventName, float? value, IDictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            // The event name, value and parameters are forwarded to the SDK. Exceptions are turned into
            // ApiCallException through the callback instead of propagating.
            try
            {
                // The copy hands the SDK its own Dictionary built from the caller's IDictionary; a
                // null parameters map stays null.
                FB.LogAppEvent(eventName, value, parameters == null ? null : new Dictionary<string, object>(parameters));
            }
            catch (Exception e)
            {
                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        public void LogOut(Action successCallback, Action<FacebookSdkCallFailReason, string> failedCallback)
        {
            try
            {
                FB.LogOut();
                // The success callback runs right after FB.LogOut returns, inside the try. An
                // exception thrown by the callback itself is therefore reported through
                // failedCallback as ApiCallException.
                if (successCallback != null)
                {
                    successCallback();
                }
            }
            catch (Exception e)
            {
                if (failedCallback != null)
                {
                    failedCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        public void LogPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null, Action<FacebookSdkCallFailReason, string> failedCallback = null)
        {
            try
            {
                // The parameters map goes to the SDK as given, and only exceptions thrown
                // synchronously reach failedCallback.
                FB.LogPurchase(value, currency, parameters);
            }
            catch (Exception e)
            {
                if (failedCallback != null)
                {
                    failedCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        public void CanvasPay(string productId, int quantity = 1, int? quantityMin = null, int? quantityMax = null, String requestId = null, string pricepointId = null, string testCurrency = null, Action<FacebookSdkPayApiCallResult> resultCallback = null, Action<FacebookSdkCallFailReason, string> failCallback = null)
        {
            try
            {
                // Uses the "purchaseitem" action, and the pay result arrives later through the
                // delegate. The catch below covers only exceptions thrown while starting the call.
                FB.Canvas.Pay(productId, "purchaseitem", quantity, quantityMin, quantityMax, requestId, pricepointId, testCurrency, delegate (IPayResult result)
                {
                    // An empty Error counts as success and is wrapped in
                    // FacebookSdkPayApiCallResult. Any other result goes to
                    // CheckFacebookSdkFailReason, and only when a fail callback exists, because
                    // that method calls it without checking for null.
                    if (string.IsNullOrEmpty(result.Error))
                    {
                        if (resultCallback != null)
                        {
                            resultCallback(new FacebookSdkPayApiCallResult(result));
                        }
                    }
                    else
                    {
                        if (failCallback != null)
                        {
                            CheckFacebookSdkFailReason(result, failCallback);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                if (failCallback != null)
                {
                    failCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        /// <summary>
        /// Sorts a failed pay result into one of two reasons, and both carry result.Error as the
        /// message.
        /// </summary>
        private void CheckFacebookSdkFailReason(IPayResult result, Action<FacebookSdkCallFailReason, string> failCallback = null)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                string errCode = result.ErrorCode.ToString();
                // The error code is compared as a string, so any ErrorCode whose text is exactly
                // "1383010" maps to UserCanceledPurchase.
                if (errCode.Equals("1383010"))
                {
                    failCallback(FacebookSdkCallFailReason.UserCanceledPurchase, result.Error);
                    return;
                }
            }

            // Every other failure, including a result whose Error is empty, is reported as
            // FailToPurchaseItem.
            failCallback(FacebookSdkCallFailReason.FailToPurchaseItem, result.Error);
        }

        private void LoginWithReadPermissionsInternal(FacebookRequestedPermissionScope requestedPermissionScope,
            Action<FacebookSdkLoginResult> loginSuccessCallback,
            Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            string[] permissionsScopeAsString = requestedPermissionScope.GetPermissionScopeAsStringArray();

            try
            {
                // The flag is raised before FB.LogInWithReadPermissions, so if the SDK call
                // throws, the catch below must lower it again.
                IsInLoginProcess = true;
                FB.LogInWithReadPermissions(permissionsScopeAsString, (ILoginResult r) =>
                {
                    // Every login result the SDK delivers goes to the success callback, including
                    // cancelled or errored ones. Callers inspect the FacebookSdkLoginResult to
                    // tell them apart.
                    IsInLoginProcess = false;
                    CurrentLoginResult = new FacebookSdkLoginResult(r);

                    if (loginSuccessCallback != null)
                    {
                        loginSuccessCallback(CurrentLoginResult);
                    }
                });
            }
            catch (Exception)
            {
                // Resets the busy flag and replaces CurrentLoginResult with an empty result, so a
                // stale earlier login is not left looking current.
                IsInLoginProcess = false;
                CurrentLoginResult = new FacebookSdkLoginResult();

                if (loginFailedCallback != null)
                {
                    loginFailedCallback(FacebookSdkCallFailReason.ApiCallException);
                }
            }

        }

        /// <summary>
        /// Mirrors LoginWithReadPermissionsInternal, but calls FB.LogInWithPublishPermissions.
        /// </summary>
        private void LoginWithPublishPermissionsInternal(FacebookRequestedPermissionScope requestedPermissionScope,
            Action<FacebookSdkLoginResult> loginSuccessCallback,
            Action<FacebookSdkCallFailReason> loginFailedCallback)
        {
            string[] permissionsScopeAsString = requestedPermissionScope.GetPermissionScopeAsStringArray();

            try
            {
                IsInLoginProcess = true;
                FB.LogInWithPublishPermissions(permissionsScopeAsString, (ILoginResult r) =>
                {
                    IsInLoginProcess = false;
                    CurrentLoginResult = new FacebookSdkLoginResult(r);

                    if (loginSuccessCallback != null)
                    {
                        loginSuccessCallback(CurrentLoginResult);
                    }
                });
            }
            catch (Exception)
            {
                IsInLoginProcess = false;
                CurrentLoginResult = new FacebookSdkLoginResult();

                if (loginFailedCallback != null)
                {
                    loginFailedCallback(FacebookSdkCallFailReason.ApiCallException);
                }
            }
        }

        private void InitializeSdkInternal(string appId, Action initializedCallback, Action timeoutCallback, float timeout = DEFAULT_TIMEOUT, bool cookie = true, bool logging = true, bool status = true, bool xfbml = true, bool frictionlessRequests = true, string authResponse = null, string jsSdkLocale = "en_US")
        {
            // The callback and the timeout wait are stored before FB.Init, so a completion that
            // arrives during or right after FB.Init finds both of them to use and clear.
            _initializedCallback = initializedCallback;
            // Starts a wait that calls OnSdkInitTimeout after timeout elapses, unless
            // OnSdkInitComplete stops it first.
            _initTimeoutCoroutine = JellyServiceLocator.CoroutineService.WaitFor(() => OnSdkInitTimeout(timeoutCallback), timeout);
            // OnUnityHide receives the SDK's hide notifications, and OnSdkInitComplete ends the
            // init process.
            FB.Init(appId, cookie, logging, status, xfbml, frictionlessRequests, authResponse, jsSdkLocale, OnUnityHide, OnSdkInitComplete);
        }

        private void ApiCallInternal(string query, HttpMethod httpMethod, Action<FacebookSdkApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback, IDictionary<string, string> formData)
        {
            int queryParamsIndex = query.IndexOf('?');
            // For "/me/permissions?access_token=X", the logged query is "/me/permissions", so
            // query parameters are kept out of the log.
            string loggedQuery = queryParamsIndex >= 0 ? query.Substring(0, queryParamsIndex) : query;
            Debugger.Log("[DefaultFacebookSdkMediator]::ApiCall> QUERY=" + loggedQuery, Debugger.LogLevelType.Log);

            try
            {
                // Done inside the try, so an exception while rewriting the form data is reported
                // as ApiCallException just like a failing SDK call.
                IDictionary<string, string> fixedWhitespacesFormData = FixWhitespacesFormData(formData);

                FB.API(query, httpMethod, (IGraphResult graphResult) =>
                {
                    // Every Graph result, including one with an error, is stored and passed to
                    // resultCallback. apiCallFailedCallback is reached only from the catch below.
                    CurrentApiCallResult = new FacebookSdkApiCallResult(graphResult);

                    if (resultCallback != null)
                    {
                        resultCallback(CurrentApiCallResult);
                    }
                }, fixedWhitespacesFormData);
            }
            catch (Exception e)
            {
                // On an exception, CurrentApiCallResult becomes a wrapper around null, so it no
                // longer shows the previous call's result.
                CurrentApiCallResult = new FacebookSdkApiCallResult(null);

                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        private void PostToWallInternal(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFaildCallback)
        {
            try
            {
                // The request's fields go to FB.FeedShare in order: friend id, link URI, name,
                // caption, description, image URI, media source.
                FB.FeedShare(request.FriendId, request.LinkUri, request.LinkName, request.LinkCaption, request.LinkDescription, request.ImageUri, request.MediaSource, (IShareResult result) =>
                {
                    // Every share result is stored and passed to the result callback, whatever its
                    // content.
                    CurrentShareCallResult = new FacebookSdkShareCallResult(result);
                    if (resultCallback != null)
                    {
                        resultCallback(CurrentShareCallResult);
                    }

                });
            }
            catch (Exception e)
            {
                CurrentShareCallResult = new FacebookSdkShareCallResult(null);

                if (apiCallFaildCallback != null)
                {
                    apiCallFaildCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        private void SendAppInviteInternal(FacebookAppInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            try
            {
                string friendFilter = request.Data;
                string title = request.Title;
                FacebookDelegate<IAppRequestResult> onAppRequestComplete = (IAppRequestResult result) =>
                {
                    CurrentAppRequestResult = new FacebookSdkAppRequestResult(result);
                    if (resultCallback != null)
                    {
                        resultCallback(CurrentAppRequestResult);
                    }
                };

                // The three nulls leave the SDK's filters, excluded ids and recipient limit unset.
                // request.Data and request.Title fill the data and title arguments.
                FB.AppRequest(request.Message, request.TargetIds, null, null, null, friendFilter, title, onAppRequestComplete);
            }
            catch (Exception e)
            {
                // Also reached when request is null, since reading request.Data then throws inside
                // this try.
                CurrentAppRequestResult = new FacebookSdkAppRequestResult(null);

                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        private void SendOGActionInviteInternal(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> resultCallback, Action<FacebookSdkCallFailReason, string> apiCallFailedCallback)
        {
            try
            {
                // This overload carries the request's OGActionType and ObjectId along with the
                // message, target ids, data and title.
                FB.AppRequest(request.Message, request.OGActionType, request.ObjectId, request.TargetIds, request.Data, request.Title, (IAppRequestResult result) =>
                {
                    CurrentAppRequestResult = new FacebookSdkAppRequestResult(result);
                    if (resultCallback != null)
                    {
                        resultCallback(CurrentAppRequestResult);
                    }
                });
            }
            catch (Exception e)
            {
                CurrentAppRequestResult = new FacebookSdkAppRequestResult(null);
                if (apiCallFailedCallback != null)
                {
                    apiCallFailedCallback(FacebookSdkCallFailReason.ApiCallException, e.Message);
                }
            }
        }

        private void OnSdkInitComplete()
        {
            Debugger.Log("OnSdkInitComplete>>> ", Debugger.LogLevelType.Log);
            // The flag is cleared before the user callback runs, so that callback may call
            // Initialize again without being refused.
            IsInInitializationProcess = false;
            // Stopping the wait keeps OnSdkInitTimeout from firing after a successful init.
            if (_initTimeoutCoroutine != null)
            {
                JellyServiceLocator.CoroutineService.StopCoroutine(_initTimeoutCoroutine);
                _initTimeoutCoroutine = null;
            }

            if (_initializedCallback != null)
            {
                _initializedCallback();
                // Clearing after the call makes a repeated completion notification a no-op for the
                // user callback.
                _initializedCallback = null;
            }
        }

        private void OnSdkInitTimeout(Action timeoutCallback)
        {
            // Nulling the handle tells OnSdkInitComplete that no wait is left to stop.
            // _initializedCallback is left in place here.
            _initTimeoutCoroutine = null;
            IsInInitializationProcess = false;

            if (timeoutCallback != null)
            {
                timeoutCallback();
            }
        }

        private void OnUnityHide(bool isHidden)
        {
            // Forwards the SDK's isHidden value unchanged, so subscribers of
            // UnityVisibilityChanged receive true when Unity is hidden.
            OnUnityVisibilityChanged(isHidden);
        }

        /// <summary>
        /// Returns a new map with every space in keys and values replaced by %20, for example
        /// "hello world" becomes "hello%20world", and leaves the caller's map untouched. A null map
        /// is passed through as null.
        /// </summary>
        private IDictionary<string, string> FixWhitespacesFormData(IDictionary<string, string> formData)
        {
            if (formData == null) return null;

            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> formDataPair in formData)
            {
                string fixedKey = formDataPair.Key.Replace(" ", "%20");
                string fixedValue = formDataPair.Value.Replace(" ", "%20");
                // Two keys that become equal after replacement, such as "a b" and "a%20b", make
                // Add throw. ApiCallInternal catches that and reports ApiCallException.
                result.Add(fixedKey, fixedValue);
            }
            return result;
        }
    }
}
