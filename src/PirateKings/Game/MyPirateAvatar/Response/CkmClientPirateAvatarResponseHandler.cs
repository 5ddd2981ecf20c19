/*
 * Receives server replies and registers the avatars they mention in the inventory, which is
 * fetched from JellyServiceLocator on every use, so nothing happens while no inventory is
 * available. Replies that carry other players (news authors, TalviVo in the player state, island
 * identities, and attack and revenge targets) all go through Register, which adds their ids as
 * non-player avatars. Buy replies are the only ones that change ownership and raise an event.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using PirateKings.Game.MyPirateAvatar.Inventory;

namespace PirateKings.Game.MyPirateAvatar.Response
{
    /// <summary>
    /// Keeps the avatar inventory in step with server replies: other players' avatars met in news,
    /// spins and raids are registered, and a bought avatar becomes the player's. Failed or empty
    /// replies are ignored.
    /// </summary>
    public class CkmClientPirateAvatarResponseHandler : ICkmClientPirateAvatarResponseHandler
    {
        private static IPirateAvatarsInventory Inventory
        {
            get { return JellyServiceLocator.PirateAvatarsInventory; }
        }

        public void HandleGenericResponse(BaseServerResponse baseServerResponse)
        {
            if (baseServerResponse == null || !baseServerResponse.IsValid)
            {
                return;
            }
            if (baseServerResponse.News != null)
            {
                foreach (var news in baseServerResponse.News)
                {
                    if (news != null)
                    {
                        // ByWhom may be null or carry an empty avatar id; Register skips both.
                        Register(news.ByWhom);
                    }
                }
            }
            if (baseServerResponse.PlayerState != null)
            {
                Register(baseServerResponse.PlayerState.TalviVo);
            }
        }

        /// <summary>
        /// The avatar the chest gave becomes owned (added to its category when new to the list).
        /// </summary>
        public void HandleBuyPirateAvatarResponse(BuyPirateAvatarResponse response)
        {
            var inventory = Inventory;
            if (response == null || !response.IsValid || inventory == null || string.IsNullOrEmpty(response.PirateAvatar))
            {
                return;
            }
            // A version of 0 or below becomes 1.
            var version = response.Version > 0 ? response.Version : 1;
            // The && stops before the indexer when the id is unknown, so the check itself never
            // adds an avatar. An avatar already in the player's list only has its ownership set,
            // which raises BelongsToUserChanged when it was not owned.
            if (inventory.IsAvatarExists(response.PirateAvatar) && inventory[response.PirateAvatar].IsPresentInPlayerInventory)
            {
                inventory[response.PirateAvatar].BelongsToUser = true;
            }
            else
            {
                // Covers unknown ids and ids seen only on other players. response.Level is used as
                // the category string and converted by ConvertStringCategoryToEnum.
                inventory.AddPlayerAvatar(response.PirateAvatar, response.Level, true, version);
            }
            var events = JellyServiceLocator.GameplayEventBus;
            if (events != null)
            {
                // Raised even when the avatar was already owned.
                events.ReportPirateAvatarBought(response);
            }
        }

        public void HandleLoginResponse(LoginResponse response)
        {
            if (response == null || !response.IsValid)
            {
                return;
            }
            if (response.PlayerMetaData != null && Inventory != null)
            {
                // AddNonPlayerAvatar ignores an empty id and an id already known, so the player's
                // own listed avatar is not demoted.
                Inventory.AddNonPlayerAvatar(response.PlayerMetaData.PirateAvatar);
            }
        }

        public void HandleStealResponse(StealResponse response)
        {
            if (response == null || !response.IsValid || response.IslandIdentities == null)
            {
                return;
            }
            foreach (var player in response.IslandIdentities)
            {
                Register(player);
            }
        }

        public void HandleSpinWheelResponse(SpinWheelResponse spinWheelResponse)
        {
            if (spinWheelResponse == null || !spinWheelResponse.IsValid)
            {
                return;
            }
            Register(spinWheelResponse.RandomAttackTarget);
            if (spinWheelResponse.RevengeList != null)
            {
                foreach (var player in spinWheelResponse.RevengeList)
                {
                    Register(player);
                }
            }
        }

        private static void Register(SimplePlayer player)
        {
            var inventory = Inventory;
            if (player != null && inventory != null && !string.IsNullOrEmpty(player.PirateAvatar))
            {
                // Ids already in the inventory are left as they are, so meeting another player
                // whose avatar is in the player's list changes nothing.
                inventory.AddNonPlayerAvatar(player.PirateAvatar);
            }
        }
    }
}
