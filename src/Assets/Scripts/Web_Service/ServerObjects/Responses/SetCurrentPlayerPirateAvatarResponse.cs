/*
 * Server reply to setting the player's pirate avatar, carrying the avatar as a string.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class SetCurrentPlayerPirateAvatarResponse : BaseServerResponse
    {
        public string PirateAvatar;
    }
}
