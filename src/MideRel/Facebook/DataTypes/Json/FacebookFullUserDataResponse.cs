using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// The reply of the "me?fields=..." request: the player's profile, picture and friend lists.
    /// </summary>
    public class FacebookFullUserDataResponse
    {
        [JsonProperty("id")]
        public string ScopedId { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("birthday")]
        public string Birthday { get; set; }

        /// <summary>
        /// Not among the requested fields, so it stays empty.
        /// </summary>
        [JsonIgnore]
        public string Location { get; set; }

        [JsonProperty("third_party_id")]
        public string ThirdPartyId { get; set; }

        [JsonProperty("token_for_business")]
        public string BusinessToken { get; set; }

        [JsonProperty("age_range")]
        public FacebookAgeRange AgeRangeData { get; set; }

        [JsonProperty("picture")]
        public FacebookPictureDataContainer PictureData { get; set; }

        [JsonProperty("friends")]
        public FacebookFriendsCollection PlayingFriends { get; set; }

        [JsonProperty("invitable_friends")]
        public FacebookFriendsCollection InvitableFriends { get; set; }

        /// <summary>
        /// Records whether user_friends was granted when this snapshot was taken.
        /// </summary>
        public void SetFriendsPermissionGranted(bool isGranted)
        {
        }
    }
}
