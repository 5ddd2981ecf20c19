/*
 * Player request naming the avatar to make current; the constructor's avatarId argument is stored
 * in PirateAvatar as given.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SetCurrentPlayerPirateAvatarRequest : BasePlayerRequest
    {
        public string PirateAvatar;

        public SetCurrentPlayerPirateAvatarRequest(string secretKey, string sessionToken, string businessToken, string avatarId)
            : base(secretKey, sessionToken, businessToken)
        {
            PirateAvatar = avatarId;
        }
    }
}
