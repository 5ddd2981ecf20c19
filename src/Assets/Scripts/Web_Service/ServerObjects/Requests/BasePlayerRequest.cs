/*
 * Base for player requests: a secret key, a session token and a business token, set in the
 * constructor and left writable. The property names are lower case, so a serializer that keeps
 * member names sends them that way.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
        public class BasePlayerRequest
        {
            public BasePlayerRequest(string secretKey, string sessionToken, string businessToken)
            {
                this.secretKey = secretKey;
                this.sessionToken = sessionToken;
                this.businessToken = businessToken;
            }

            public string secretKey { get; set; }

            public string sessionToken { get; set; }

            public string businessToken { get; set; }
        }
}
