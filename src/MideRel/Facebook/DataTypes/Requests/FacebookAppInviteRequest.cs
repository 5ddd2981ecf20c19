/*
 * Plain holder for the fields of an app invite request: message, target IDs, title and extra data.
 * All properties stay settable after construction.
 */
namespace MideRel.Facebook.DataTypes.Requests {
    public class FacebookAppInviteRequest {
        /// <summary>
        /// Leaves every property null, for callers that fill the fields one by one.
        /// </summary>
        public FacebookAppInviteRequest() {
        }

        public FacebookAppInviteRequest(string message, string[] targetIds, string title, string data) {
            Message = message;
            TargetIds = targetIds;
            Title = title;
            Data = data;
        }

        public string Data { get; set; }
        public string Message { get; set; }
        public string[] TargetIds { get; set; }
        public string Title { get; set; }
    }
}
