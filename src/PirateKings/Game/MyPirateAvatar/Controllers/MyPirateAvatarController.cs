using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.Response;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    /// <summary>
    /// The avatar feature's state from the server's avatar list (chest button, whether a chest can
    /// be bought, pirate credits), its start-up (inventory and current avatar) and chest buying.
    /// </summary>
    public class MyPirateAvatarController : IMyPirateAvatarController
    {
        public event Action PirateSettingsLoaded;

        public BuyChestButton ChestButtonData { get; private set; }

        public bool CanBuyChest { get; private set; }

        public int PirateCreditsAmount { get; private set; }

        private static IPirateAvatarsInventory Inventory
        {
            get { return JellyServiceLocator.PirateAvatarsInventory; }
        }

        /// <summary>
        /// Keeps the chest button data (its images are loaded by the banner from the urls) and the
        /// credits, then tells listeners.
        /// </summary>
        public void LoadMyPirateSettingsPromoAssets(GetAvailablePirateAvatarsListResponse response)
        {
            if (response == null)
            {
                return;
            }
            ChestButtonData = response.BuyChestButton;
            CanBuyChest = response.CanBuyChest && !response.HasAllPirates;
            PirateCreditsAmount = response.PirateCreditsAmount;
            PirateSettingsLoaded.SafeInvoke();
        }

        /// <summary>
        /// Fills the inventory from the list (refreshing ownership if it was filled before), makes
        /// the player's avatar current (the default one when the id is empty or unknown) without a
        /// server call, then calls endCallback. endCallback always runs.
        /// </summary>
        public void BootstrapFeature(string userPirateAvatarId, UserPirateAvatar[] avatars, Action endCallback)
        {
            var inventory = Inventory;
            inventory.LoadInventory(avatars, result =>
            {
                if (result == PirateAvatarsInventoryCallResultType.InventoryAlreadyLoaded && avatars != null)
                {
                    foreach (var avatar in avatars)
                    {
                        if (avatar != null)
                        {
                            inventory.AddPlayerAvatar(avatar.Id, avatar.Category, avatar.BelongsToUser, avatar.Version);
                        }
                    }
                }
                else if (result != PirateAvatarsInventoryCallResultType.Ok)
                {
                    Debugger.Log("MyPirateAvatarController: inventory load failed: " + result, Debugger.LogLevelType.Error);
                }
                string avatarId = !string.IsNullOrEmpty(userPirateAvatarId) && inventory.IsAvatarExists(userPirateAvatarId)
                    ? userPirateAvatarId
                    : inventory.DefaultPirateAvatarId;
                inventory.SetCurrentPlayerAvatar(avatarId, false, false, false, setResult =>
                {
                    if (setResult != PirateAvatarsInventoryCallResultType.Ok)
                    {
                        Debugger.Log("MyPirateAvatarController: cannot set avatar " + avatarId + ": " + setResult, Debugger.LogLevelType.Warn);
                    }
                    endCallback.SafeInvoke();
                });
            });
        }

        /// <summary>
        /// Buys a chest; a valid answer updates the credits and whether more chests can be bought.
        /// </summary>
        public void BuyAvatar(Action<BuyPirateAvatarResponse> callback)
        {
            JellyServiceLocator.CkmClient.BuyPirateAvatar(response =>
            {
                if (response != null && response.IsValid)
                {
                    PirateCreditsAmount = response.PirateCreditsAmount;
                    if (response.HasAllPirates)
                    {
                        CanBuyChest = false;
                    }
                }
                callback.SafeInvoke(response);
            });
        }
    }
}
