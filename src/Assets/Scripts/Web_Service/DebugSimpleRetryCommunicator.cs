/*
 * Rewrites each server reply according to development flags, then passes it on to the retry
 * communicator's normal handling. The general connection flag hits every call. The other flags hit
 * only calls whose function name ends in "login". Only the first matching flag in the order below
 * is applied to a reply.
 */
namespace Assets.Scripts.Web_Service
{
    /// <summary>
    /// The development build's communicator: each flag the server debug panel sets turns the next
    /// replies into that server error, so the client's error paths can be tried.
    /// </summary>
    public class DebugSimpleRetryCommunicator : SimpleRetryCommunicator
    {
        public bool IsAttemptToFBConnectOnNewUserError;
        public bool IsLoginConnectionFailure;
        public bool IsOldGameClientError;
        public bool IsOldGameServerError;
        public bool IsFbTokenInvalidError;
        public bool IsGeneralConnectionError;

        public DebugSimpleRetryCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
            : base(maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout)
        {
        }

        protected override bool AttemptProcessResponse(BaseServerResponse result)
        {
            // A null function name counts as not a login call.
            bool isLogin = CurrentFunctionName != null && CurrentFunctionName.EndsWith("login");
            // A connection failure takes precedence over every error code below.
            if (IsGeneralConnectionError || (isLogin && IsLoginConnectionFailure))
            {
                result.IsConnectionFailure = true;
            }
            else if (isLogin && IsAttemptToFBConnectOnNewUserError)
            {
                result.ErrorCode = ErrorCodeType.AttemptToFBConnectOnNewUser;
            }
            else if (isLogin && IsOldGameClientError)
            {
                result.ErrorCode = ErrorCodeType.OldGameClient;
            }
            else if (isLogin && IsOldGameServerError)
            {
                result.ErrorCode = ErrorCodeType.OldGameServer;
            }
            else if (isLogin && IsFbTokenInvalidError)
            {
                result.ErrorCode = ErrorCodeType.FBTokenInvalid;
            }
            // The base class receives the altered reply, so the client reacts as if the server had
            // sent it. Nothing here clears the flags, so each keeps applying to later replies
            // until it is unset.
            return base.AttemptProcessResponse(result);
        }
    }
}
