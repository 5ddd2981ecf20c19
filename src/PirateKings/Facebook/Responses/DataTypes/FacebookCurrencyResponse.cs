using Newtonsoft.Json;

namespace PirateKings.Facebook.Responses.DataTypes
{
    /// <summary>
    /// The reply of "me?fields=currency".
    /// </summary>
    public class FacebookCurrencyResponse
    {
        [JsonProperty("currency")]
        public FacebookCurrency Currency { get; set; }
    }
}
