/*
 * Request body for changing a player's name and avatar, sent along with the base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ChangeNameRequest : BasePlayerRequest
    {
        public string NewName;
        public string NewAvatar;

        public ChangeNameRequest(string secretKey, string sessionToken, string businessToken, string newName, string newAvatar)
            : base(secretKey, sessionToken, businessToken)
        {
            NewName = newName;
            NewAvatar = newAvatar;
        }
    }
}
