/*
 * Request body carrying a new flag value and a new avatar as strings, together with the base
 * credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ChangeSettingsRequest : BasePlayerRequest
    {
        public string NewFlag;
        public string NewAvatar;

        public ChangeSettingsRequest(string secretKey, string sessionToken, string businessToken, string newFlag, string newAvatar)
            : base(secretKey, sessionToken, businessToken)
        {
            NewFlag = newFlag;
            NewAvatar = newAvatar;
        }
    }
}
