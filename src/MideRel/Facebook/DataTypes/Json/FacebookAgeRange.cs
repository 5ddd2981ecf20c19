using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// The graph's "age_range" field; either bound may be absent.
    /// </summary>
    public class FacebookAgeRange
    {
        [JsonProperty("min")]
        public string Min { get; set; }

        [JsonProperty("max")]
        public string Max { get; set; }
    }
}
