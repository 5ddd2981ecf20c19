/*
 * Holds the fields of a feed post to a friend's wall: link details, an image, and optional media
 * and action fields. LinkUri and ImageUri turn the stored strings into Uri objects when they are
 * read.
 */
using System;

namespace MideRel.Facebook.DataTypes.Requests {
    public class FacebookPostToWallRequest {
        public FacebookPostToWallRequest() {
        }

        /// <summary>
        /// The last four parameters default to "" rather than null, while the parameterless
        /// constructor leaves every property null.
        /// </summary>
        public FacebookPostToWallRequest(string friendId, string link, string linkName, string linkCaption, string linkDescription, string imageUrl,
                                         string mediaSource = "", string actionName = "", string actionUrl = "", string reference = "") {
            FriendId = friendId;
            Link = link;
            LinkName = linkName;
            LinkCaption = linkCaption;
            LinkDescription = linkDescription;
            ImageUrl = imageUrl;
            MediaSource = mediaSource;
            ActionName = actionName;
            ActionUrl = actionUrl;
            Reference = reference;
        }

        public string FriendId { get; set; }
        public string Link { get; set; }

        /// <summary>
        /// Builds a new Uri on each read and returns null for a null or empty Link. A relative or
        /// malformed string makes the Uri constructor throw UriFormatException here, not when Link
        /// is set. ImageUri follows the same rule for ImageUrl.
        /// </summary>
        public Uri LinkUri { get { return string.IsNullOrEmpty(Link) ? null : new Uri(Link); } }

        public string LinkName { get; set; }
        public string LinkCaption { get; set; }
        public string LinkDescription { get; set; }
        public string ImageUrl { get; set; }

        public Uri ImageUri { get { return string.IsNullOrEmpty(ImageUrl) ? null : new Uri(ImageUrl); } }

        public string MediaSource { get; set; }
        public string ActionName { get; set; }
        public string ActionUrl { get; set; }
        public string Reference { get; set; }
    }
}
