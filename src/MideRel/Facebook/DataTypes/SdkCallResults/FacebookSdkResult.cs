/*
 * Base for every SDK result wrapper. It keeps the raw SDK result, gives empty strings in place of
 * its error and raw text when it is missing, and leaves the meaning of IsValid to each subclass.
 */
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults {
    public abstract class FacebookSdkResult {
        public const string EMPTY_RESPONSE_ERROR_STRING = "Response is empty";
        private IResult _result;

        protected FacebookSdkResult(IResult result) {
            _result = result;
        }

        /// <summary>
        /// Empty whenever the subclass calls the result valid. Otherwise it gives
        /// EMPTY_RESPONSE_ERROR_STRING when there is no SDK result, or the SDK's own error text
        /// when there is one.
        /// </summary>
        protected virtual string GetErrorMessage() {
            if (IsValid) return string.Empty;
            return _result == null ? EMPTY_RESPONSE_ERROR_STRING : Error;
        }

        public string ErrorMessage { get { return GetErrorMessage(); } }
        public string Error { get { return _result == null ? string.Empty : _result.Error; } }
        public string RawResult { get { return _result == null ? string.Empty : _result.RawResult; } }
        public abstract bool IsValid { get; }
        /// <summary>
        /// A missing SDK result counts as cancelled.
        /// </summary>
        public virtual bool Canceled { get { return _result == null || _result.Cancelled; } }
    }
}
