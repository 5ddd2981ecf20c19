using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// A friend from the graph's "friends" or "invitable_friends" lists.
    /// </summary>
    public class FacebookFriend
    {
        [JsonProperty("id")]
        public string ScopedId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("picture")]
        public FacebookPictureDataContainer PictureData { get; set; }
    }
}
