using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// A graph friends list: {"data": [friend, ...]}.
    /// </summary>
    public class FacebookFriendsCollection
    {
        [JsonProperty("data")]
        public FacebookFriend[] Friends { get; set; }

        /// <summary>
        /// Returns null when no friend has that scoped id.
        /// </summary>
        public FacebookFriend GetFriendById(string scopedId)
        {
            if (Friends == null)
            {
                return null;
            }
            foreach (var friend in Friends)
            {
                if (friend != null && friend.ScopedId == scopedId)
                {
                    return friend;
                }
            }
            return null;
        }
    }
}
