/*
 * Player request sending an attribution id, the raw attribution text, the game version and the
 * platform, all stored as given.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SetAttributionDataRequest : BasePlayerRequest
    {
		/// <summary>
		/// The attribute fixes the JSON key as AppsFlyerID, with capital ID, so renaming the field
		/// does not change the key.
		/// </summary>
		[JsonProperty("AppsFlyerID")]
        public string AppsFlyerId;
    	public string RawAttributionData;
		public int GameVersion;
		public LoginRequest.PlatformType Platform;

        public SetAttributionDataRequest(string secretKey, string sessionToken, string businessToken, string appsFlyerId,
            string rawAttributionData, int gameVersion, LoginRequest.PlatformType platform)
            : base(secretKey, sessionToken, businessToken)
        {
			RawAttributionData = rawAttributionData;
			GameVersion = gameVersion;
			Platform = platform;
            AppsFlyerId = appsFlyerId;
        }
    }
}
