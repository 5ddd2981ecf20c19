/*
 * Extends the app invite request with a Facebook SDK OGActionType and an object ID, and passes the
 * shared fields to the base constructor.
 */
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.Requests {
    public class FacebookOGActionInviteRequest : FacebookAppInviteRequest {
        public FacebookOGActionInviteRequest(OGActionType ogActionType, string objectId, string message, string[] targetIds, string title, string data) : base(message, targetIds, title, data) {
            OGActionType = ogActionType;
            ObjectId = objectId;
        }

        public OGActionType OGActionType { get; set; }
        public string ObjectId { get; set; }
    }
}
