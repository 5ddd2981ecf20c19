/*
 * Wraps a Facebook SDK payment result and exposes it unchanged.
 */
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults {
    public class FacebookSdkPayApiCallResult : FacebookSdkResult {
        private readonly IPayResult _result;
        public FacebookSdkPayApiCallResult(IPayResult result) : base(result) {
            _result = result;
        }

        public IPayResult PayResult { get { return _result; } }
        /// <summary>
        /// Only checks that a result exists. Error text from the SDK does not make it invalid.
        /// </summary>
        public override bool IsValid { get { return _result != null; } }
    }
}
