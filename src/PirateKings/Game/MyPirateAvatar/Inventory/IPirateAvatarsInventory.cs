/*
 * Holds pirate avatars, which can be enumerated and indexed by id, by position, or by category as
 * an id-to-avatar map. InitializeInventory takes remote and local bundle-provider configs and
 * returns a result code. LoadInventory fills the inventory from a UserPirateAvatar array and
 * reports through a callback, and SetCurrentPlayerAvatar switches the current avatar. Results use
 * PirateAvatarsInventoryCallResultType, whose values include not-initialized and already-loaded
 * cases.
 */
using System;
using System.Collections.Generic;
using PirateKings.Game.MyPirateAvatar.Config;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Response;

namespace PirateKings.Game.MyPirateAvatar.Inventory
{
    public interface IPirateAvatarsInventory : IEnumerable<PirateAvatar>
    {
        PirateAvatar CurrentPlayerAvatar { get; }
        bool IsInventoryLoaded { get; }
        PirateAvatar this[string avatarId] { get; }
        PirateAvatar this[int index] { get; }
        IDictionary<string, PirateAvatar> this[PirateAvatarCategoryType category] { get; }
        int OwnedAvatarCount { get; }
        int PresentedInInventoryCount { get; }
        string DefaultPirateAvatarId { get;}
        PirateAvatar DefaultPirateAvatar { get;}


        PirateAvatarsInventoryCallResultType InitializeInventory(PirateAvatarRemoteAssetBundleProviderConfig remoteConfig, PirateAvatarLocalAssetBundleProviderConfig localConfig);

        PirateAvatar GetRandomAvatar();

        void LoadInventory(UserPirateAvatar[] avatars, Action<PirateAvatarsInventoryCallResultType> callResultCallback);

        /// <summary>
        /// Both server flags default to true, and the outcome comes back only through the optional
        /// callback.
        /// </summary>
        void SetCurrentPlayerAvatar(string avatarId, bool isServerSyncRequired = true, bool waitForServerResponse = true,
            bool isFromEnterName = false, Action<PirateAvatarsInventoryCallResultType> callResultCallback = null);

        bool IsAvatarExists(string avatarId);
        void AddNonPlayerAvatar(string avatarId, int bundleVersion = 1);

        /// <summary>
        /// The category arrives as a string, which ConvertStringCategoryToEnum maps to
        /// PirateAvatarCategoryType. bundleVersion defaults to 1, as in AddNonPlayerAvatar.
        /// </summary>
        void AddPlayerAvatar(string avatarId, string category, bool belongsToUser, int bundleVersion = 1);

        int GetMaxPositionForCategory(PirateAvatarCategoryType category);
        PirateAvatarCategoryType ConvertStringCategoryToEnum(string category);

        void CancelUnfinishedAssetRequests();
    }
}
