using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// The "data" of a graph "picture" field: the image address and whether it is the default
    /// silhouette.
    /// </summary>
    public class FacebookPictureData
    {
        [JsonProperty("url")]
        public string URL { get; set; }

        [JsonProperty("is_silhouette")]
        public bool IsSilhouette { get; set; }
    }
}
