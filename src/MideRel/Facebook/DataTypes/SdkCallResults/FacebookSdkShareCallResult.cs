/*
 * Wraps a Facebook SDK share result and exposes the ID of the created post.
 */
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults {
    public class FacebookSdkShareCallResult : FacebookSdkResult {
        private readonly IShareResult _result;
        public FacebookSdkShareCallResult(IShareResult result) : base(result) {
            _result = result;
        }

        public IShareResult ShareResult { get { return _result; } }
        public string PostId { get { return IsValid ? _result.PostId : string.Empty; } }

        /// <summary>
        /// Needs a result with no error text. PostId gives an empty string whenever this is false.
        /// </summary>
        public override bool IsValid { get { return _result != null && string.IsNullOrEmpty(_result.Error); } }
    }
}
