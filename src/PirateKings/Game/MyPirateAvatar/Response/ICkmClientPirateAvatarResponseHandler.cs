/*
 * Handles several kinds of server response, with one method per response type plus
 * HandleGenericResponse for any BaseServerResponse.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Game.MyPirateAvatar.Response
{
    public interface ICkmClientPirateAvatarResponseHandler
    {
        void HandleGenericResponse(BaseServerResponse baseServerResponse);
        void HandleBuyPirateAvatarResponse(BuyPirateAvatarResponse response);
        void HandleLoginResponse(LoginResponse response);
        void HandleStealResponse(StealResponse response);
        void HandleSpinWheelResponse(SpinWheelResponse spinWheelResponse);
    }
}
