using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// A graph "picture" field: {"data": {...}}.
    /// </summary>
    public class FacebookPictureDataContainer
    {
        [JsonProperty("data")]
        public FacebookPictureData Data { get; set; }
    }
}
