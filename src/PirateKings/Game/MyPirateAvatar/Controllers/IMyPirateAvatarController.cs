/*
 * BootstrapFeature takes the user's current avatar id and avatar list and calls endCallback when
 * it finishes. BuyAvatar hands the BuyPirateAvatarResponse to its callback, and chest buying is
 * exposed through ChestButtonData, CanBuyChest and PirateCreditsAmount.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using System;
using PirateKings.Game.MyPirateAvatar.Response;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public interface IMyPirateAvatarController
    {
        event Action PirateSettingsLoaded;

        BuyChestButton ChestButtonData { get; }
        bool CanBuyChest { get; }
        int PirateCreditsAmount { get; }

        void LoadMyPirateSettingsPromoAssets(GetAvailablePirateAvatarsListResponse response);

        void BootstrapFeature(
            string userPirateAvatarId,
            UserPirateAvatar[] avatars,
            Action endCallback);

        void BuyAvatar(Action<BuyPirateAvatarResponse> callback);
    }
}
