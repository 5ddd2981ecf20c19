using Newtonsoft.Json;

namespace PirateKings.Facebook.Responses.DataTypes
{
    /// <summary>
    /// The player's Facebook currency: its code and how many of it make one US dollar.
    /// </summary>
    public class FacebookCurrency
    {
        [JsonProperty("user_currency")]
        public string UserCurrency { get; set; }

        [JsonProperty("usd_exchange_inverse")]
        public float UsdExchangeInverse { get; set; }
    }
}
