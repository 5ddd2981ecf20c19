/*
 * Player request carrying one language value, stored unchanged.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SetLanguageRequest : BasePlayerRequest
    {
        public string Language;

        /// <summary>
        /// Unlike most requests here, the language argument comes first, before the three
        /// credentials.
        /// </summary>
        public SetLanguageRequest(string language, string secretKey, string sessionToken,
            string businessToken)
            : base(secretKey, sessionToken, businessToken)
        {
            Language = language;
        }
    }
}
