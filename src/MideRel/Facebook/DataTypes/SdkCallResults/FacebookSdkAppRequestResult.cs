/*
 * Wraps a Facebook SDK app request result and exposes the request ID, the recipients and a cancel
 * check. The cancel check also looks inside the raw result dictionary, where an error code or a
 * cancelled flag may arrive as different boxed types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults {
    public class FacebookSdkAppRequestResult : FacebookSdkResult {
        private const string DIALOG_ERROR_CODE_KEY = @"error_code";
        private const string DIALOG_CANCELED_KEY = @"cancelled";
        private const string USER_CANCELED_DIALOG_ERROR_CODE_VALUE_STRING = @"4201";
        private const int USER_CANCELED_DIALOG_ERROR_CODE_VALUE_INTEGER = 4201;
        private const long USER_CANCELED_DIALOG_ERROR_CODE_VALUE_LONG = 4201;

        private readonly IAppRequestResult _result;

        public FacebookSdkAppRequestResult(IAppRequestResult result) : base(result) {
            _result = result;
        }

        /// <summary>
        /// Copies the SDK's To list into a fresh array on every call. It returns an empty array
        /// when there is no result.
        /// </summary>
        private string[] GetRecepientsAsArray() {
            var result = new List<string>();
            if (IsValid) {
                foreach (string fbRecepient in _result.To) {
                    result.Add(fbRecepient);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Unboxing with (long) or (int) succeeds only when the boxed value has exactly that type,
        /// so each cast is tried in its own try block. A boxed int 4201 makes the long cast throw
        /// and get logged, then passes the int check; a string "4201" fails both casts and matches
        /// the string comparison. A null value also throws in the casts and is caught.
        /// </summary>
        private bool IsResponseDictionaryContainsCancel() {
            if (_result == null || _result.ResultDictionary == null) return false;
            IDictionary<string, object> responseDictionary = _result.ResultDictionary;
            if (responseDictionary.ContainsKey(DIALOG_ERROR_CODE_KEY)) {
                var errorCode = responseDictionary[DIALOG_ERROR_CODE_KEY];
                try {
                    var errorCodeAsLong = (long)errorCode;
                    if (errorCodeAsLong == USER_CANCELED_DIALOG_ERROR_CODE_VALUE_LONG) return true;
                } catch {
                    Debugger.Log("Facebook ResultDictionary contains error code, but it isn't long", Debugger.LogLevelType.Log);
                }
                try {
                    var errorCodeAsInteger = (int)errorCode;
                    if (errorCodeAsInteger == USER_CANCELED_DIALOG_ERROR_CODE_VALUE_INTEGER) return true;
                } catch {
                    Debugger.Log("Facebook ResultDictionary contains error code, but it isn't integer", Debugger.LogLevelType.Log);
                }
                var str = errorCode as string;
                if (str != null) {
                    if (str.Equals(USER_CANCELED_DIALOG_ERROR_CODE_VALUE_STRING)) return true;
                }
            }
            // Checked only when the error code did not match. A true cancelled flag also counts as
            // cancelled; a missing or non-bool value does not.
            if (responseDictionary.ContainsKey(DIALOG_CANCELED_KEY)) {
                var canceled = responseDictionary[DIALOG_CANCELED_KEY];
                try {
                    var canceledAsBool = (bool)canceled;
                    if (canceledAsBool) return true;
                } catch {
                    Debugger.Log("Facebook ResultDictionary contains canceled field, but it isn't bool", Debugger.LogLevelType.Log);
                }
            }
            return false;
        }

        /// <summary>
        /// Gives an empty string instead of null when there is no SDK result.
        /// </summary>
        public string RequestId { get { return IsValid ? _result.RequestID : string.Empty; } }
        public string[] Recepients { get { return GetRecepientsAsArray(); } }

        public override bool IsValid { get { return _result != null; } }
        /// <summary>
        /// Combines the SDK's own Cancelled flag with the dictionary check, so either source can
        /// mark the request as cancelled.
        /// </summary>
        public override bool Canceled { get { return _result.Cancelled || IsResponseDictionaryContainsCancel(); } }
    }
}
