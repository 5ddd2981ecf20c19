/*
 * Wraps a Facebook SDK graph API result and adds a validity check on top of the base result's
 * error handling.
 */
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults {
    public class FacebookSdkApiCallResult : FacebookSdkResult{
        private readonly IGraphResult _apiResult;

        public FacebookSdkApiCallResult(IGraphResult apiResult) : base(apiResult) {
            _apiResult = apiResult;
        }

        public IGraphResult GraphResult {
            get { return _apiResult; }
        }

        /// <summary>
        /// Valid only when a graph result exists and the base class reports no error text for it.
        /// </summary>
        public override bool IsValid { 
            get { return GraphResult != null && string.IsNullOrEmpty(Error); }
        }
    }
}
