/*
 * Outcome codes for inventory calls.
 */
namespace PirateKings.Game.MyPirateAvatar.Inventory
{
    public enum PirateAvatarsInventoryCallResultType
    {
        Ok,
        /// <summary>
        /// Success is an alias of Ok; both are value 0, so comparing with either gives the same
        /// answer.
        /// </summary>
        Success = Ok,
        InventoryIsNotInitialized,
        InventoryAlreadyLoaded,
        CantFindAvatarInInventory,
        ErrorUpdatingPlayerAvatarOnServer,
        ErrorDownloadingBundle,
        Canceled
    }
}
