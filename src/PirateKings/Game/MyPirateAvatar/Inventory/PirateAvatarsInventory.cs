/*
 * Keeps every known avatar in a list, for order and enumeration, and in a dictionary by id, for
 * lookup; Add always changes both together. InitializeInventory must run first: it creates the
 * remote and local bundle managers that GetBundleManager hands each avatar when it loads art.
 * LoadInventory then fills the player's list once and raises the ready event. Later additions come
 * from server replies through AddPlayerAvatar and AddNonPlayerAvatar, and the current avatar
 * changes through SetCurrentPlayerAvatar, which may wait for the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using PirateKings.Game.MyPirateAvatar.BundleManager;
using PirateKings.Game.MyPirateAvatar.Config;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Response;

namespace PirateKings.Game.MyPirateAvatar.Inventory
{
    /// <summary>
    /// Every avatar the client knows: the player's list from the server (owned or not) and avatars
    /// seen on other players. An avatar's art comes from the local bundles when they hold it, else
    /// from the remote ones.
    /// </summary>
    public class PirateAvatarsInventory : IPirateAvatarsInventory
    {
        /// <summary>
        /// Returned for an empty id, and by GetRandomAvatar when the player's list is empty.
        /// </summary>
        private const string DEFAULT_PIRATE_AVATAR_ID = "1_common_pirate_avatar";

        private readonly List<PirateAvatar> _avatars = new List<PirateAvatar>();
        private readonly Dictionary<string, PirateAvatar> _avatarsById = new Dictionary<string, PirateAvatar>();
        private readonly System.Random _random = new System.Random();
        private IPirateAvatarAssetBundleManager _remoteManager;
        private IPirateAvatarLocalAssetBundleManager _localManager;
        private bool _isInitialized;

        public PirateAvatar CurrentPlayerAvatar { get; private set; }

        public bool IsInventoryLoaded { get; private set; }

        /// <summary>
        /// An id the inventory has not seen is added as another player's avatar; an empty id gives the
        /// default avatar.
        /// </summary>
        public PirateAvatar this[string avatarId]
        {
            get
            {
                // Because unknown ids are added, the indexer never returns null for a string id.
                // The default avatar itself is created here on first use.
                if (string.IsNullOrEmpty(avatarId))
                {
                    return DefaultPirateAvatar;
                }
                if (!IsAvatarExists(avatarId))
                {
                    AddNonPlayerAvatar(avatarId);
                }
                return _avatarsById[avatarId];
            }
        }

        public PirateAvatar this[int index]
        {
            get { return _avatars[index]; }
        }

        public IDictionary<string, PirateAvatar> this[PirateAvatarCategoryType category]
        {
            // Builds a new dictionary, keyed by id, on each read and holds only the player's list;
            // adding or removing its entries leaves the inventory unchanged.
            get { return _avatars.Where(a => a.IsPresentInPlayerInventory && a.Category == category).ToDictionary(a => a.Id); }
        }

        public int OwnedAvatarCount
        {
            // Counted over the whole list on each read.
            get { return _avatars.Count(a => a.BelongsToUser); }
        }

        public int PresentedInInventoryCount
        {
            get { return _avatars.Count(a => a.IsPresentInPlayerInventory); }
        }

        public string DefaultPirateAvatarId
        {
            get { return DEFAULT_PIRATE_AVATAR_ID; }
        }

        public PirateAvatar DefaultPirateAvatar
        {
            get { return this[DEFAULT_PIRATE_AVATAR_ID]; }
        }

        public PirateAvatarsInventoryCallResultType InitializeInventory(PirateAvatarRemoteAssetBundleProviderConfig remoteConfig, PirateAvatarLocalAssetBundleProviderConfig localConfig)
        {
            // Either config may be missing, in which case avatars get art from the other manager
            // only. Calling again replaces both managers.
            if (remoteConfig == null && localConfig == null)
            {
                Debugger.Log("PirateAvatarsInventory: no bundle provider config given", Debugger.LogLevelType.Error);
                return PirateAvatarsInventoryCallResultType.InventoryIsNotInitialized;
            }
            _remoteManager = remoteConfig != null ? new PirateAvatarRemoteAssetBundleManager(remoteConfig) : null;
            _localManager = localConfig != null ? new PirateAvatarLocalAssetBundleManager(localConfig) : null;
            _isInitialized = true;
            return PirateAvatarsInventoryCallResultType.Ok;
        }

        public PirateAvatar GetRandomAvatar()
        {
            var candidates = _avatars.Where(a => a.IsPresentInPlayerInventory).ToList();
            if (candidates.Count == 0)
            {
                return DefaultPirateAvatar;
            }
            // Next(count) gives 0 to count − 1, so every avatar in the player's list can be
            // picked. Example: 4 candidates give an index from 0 to 3.
            return candidates[_random.Next(candidates.Count)];
        }

        public void LoadInventory(UserPirateAvatar[] avatars, Action<PirateAvatarsInventoryCallResultType> callResultCallback)
        {
            if (!_isInitialized)
            {
                Report(callResultCallback, PirateAvatarsInventoryCallResultType.InventoryIsNotInitialized);
                return;
            }
            if (IsInventoryLoaded)
            {
                Report(callResultCallback, PirateAvatarsInventoryCallResultType.InventoryAlreadyLoaded);
                return;
            }
            // A null array still marks the inventory loaded with nothing added. Null entries and
            // empty ids are skipped.
            if (avatars != null)
            {
                foreach (var avatar in avatars)
                {
                    if (avatar != null && !string.IsNullOrEmpty(avatar.Id))
                    {
                        AddPlayerAvatar(avatar.Id, avatar.Category, avatar.BelongsToUser, avatar.Version);
                    }
                }
            }
            // Set only after the loop, so AddPlayerAvatar raises no per-avatar added events during
            // the initial fill. A second call is refused with InventoryAlreadyLoaded.
            IsInventoryLoaded = true;
            var events = JellyServiceLocator.GameplayEventBus;
            if (events != null)
            {
                events.ReportPirateAvatarsInventoryReady();
            }
            Report(callResultCallback, PirateAvatarsInventoryCallResultType.Ok);
        }

        /// <summary>
        /// With a server sync and waitForServerResponse the avatar changes when the server agrees;
        /// without waiting it changes at once and the server is told after.
        /// </summary>
        public void SetCurrentPlayerAvatar(string avatarId, bool isServerSyncRequired = true, bool waitForServerResponse = true,
            bool isFromEnterName = false, Action<PirateAvatarsInventoryCallResultType> callResultCallback = null)
        {
            if (string.IsNullOrEmpty(avatarId) || !IsAvatarExists(avatarId))
            {
                Report(callResultCallback, PirateAvatarsInventoryCallResultType.CantFindAvatarInInventory);
                return;
            }
            var events = JellyServiceLocator.GameplayEventBus;
            if (events != null)
            {
                // Raised before any server call. When waiting, it is raised even for a change the
                // server later refuses, which leaves CurrentPlayerAvatar as it was.
                events.ReportCurrentPlayerAvatarBeginChange();
            }
            // Example: isServerSyncRequired true with waitForServerResponse false switches the
            // avatar here, sends the request, and reports Ok below without awaiting the reply.
            if (!isServerSyncRequired || !waitForServerResponse)
            {
                ApplyCurrentPlayerAvatar(avatarId);
            }
            if (!isServerSyncRequired)
            {
                Report(callResultCallback, PirateAvatarsInventoryCallResultType.Ok);
                return;
            }
            // The reply is handled in this callback; a null response counts as a refusal.
            JellyServiceLocator.CkmClient.SetCurrentPlayerPirateAvatar(avatarId, response =>
            {
                bool isValid = response != null && response.IsValid;
                Debugger.Log("Pirate avatar " + avatarId + (isValid ? " set on the server" : " refused by the server"));
                // When not waiting, the caller was already answered Ok, so the reply is only
                // logged.
                if (!waitForServerResponse)
                {
                    return;
                }
                if (!isValid)
                {
                    Report(callResultCallback, PirateAvatarsInventoryCallResultType.ErrorUpdatingPlayerAvatarOnServer);
                    return;
                }
                ApplyCurrentPlayerAvatar(avatarId);
                Report(callResultCallback, PirateAvatarsInventoryCallResultType.Ok);
            });
            if (!waitForServerResponse)
            {
                Report(callResultCallback, PirateAvatarsInventoryCallResultType.Ok);
            }
        }

        public bool IsAvatarExists(string avatarId)
        {
            // Guarded because Dictionary rejects a null key.
            return avatarId != null && _avatarsById.ContainsKey(avatarId);
        }

        public void AddNonPlayerAvatar(string avatarId, int bundleVersion = 1)
        {
            if (string.IsNullOrEmpty(avatarId) || IsAvatarExists(avatarId))
            {
                return;
            }
            // Category Unknown, not owned, position 0 and outside the player's list; bundleVersion
            // defaults to 1.
            Add(new PirateAvatar(avatarId, PirateAvatarCategoryType.Unknown, false, bundleVersion, 0, false, GetBundleManager));
        }

        /// <summary>
        /// An avatar already known (for example seen on another player) takes the new data; the
        /// position is the order of arrival within its category.
        /// </summary>
        public void AddPlayerAvatar(string avatarId, string category, bool belongsToUser, int bundleVersion = 1)
        {
            if (string.IsNullOrEmpty(avatarId))
            {
                return;
            }
            var categoryType = ConvertStringCategoryToEnum(category);
            // Computed before the update, from avatars already in the player's list. Example: a
            // category holding positions 1 and 2 gives 3. An avatar already present in the same
            // category keeps its position.
            int position = GetMaxPositionForCategory(categoryType) + 1;
            PirateAvatar avatar;
            if (_avatarsById.TryGetValue(avatarId, out avatar))
            {
                bool wasPresent = avatar.IsPresentInPlayerInventory;
                if (!wasPresent || avatar.Category != categoryType)
                {
                    avatar.PositionWithinCategory = position;
                }
                avatar.Category = categoryType;
                avatar.BundleVersion = bundleVersion;
                avatar.IsPresentInPlayerInventory = true;
                avatar.BelongsToUser = belongsToUser;
                // An avatar that was already listed raises no added event. Only new avatars, or
                // ones moving from another player into the list, raise it, and only after
                // LoadInventory.
                if (wasPresent)
                {
                    return;
                }
            }
            else
            {
                avatar = new PirateAvatar(avatarId, categoryType, belongsToUser, bundleVersion, position, true, GetBundleManager);
                Add(avatar);
            }
            var events = JellyServiceLocator.GameplayEventBus;
            if (IsInventoryLoaded && events != null)
            {
                events.ReportPirateAvatarAddedToCategory(categoryType, avatar);
            }
        }

        public int GetMaxPositionForCategory(PirateAvatarCategoryType category)
        {
            // Starts at 0, so the first avatar in an empty category gets position 1.
            int max = 0;
            foreach (var avatar in _avatars)
            {
                if (avatar.IsPresentInPlayerInventory && avatar.Category == category && avatar.PositionWithinCategory > max)
                {
                    max = avatar.PositionWithinCategory;
                }
            }
            return max;
        }

        /// <summary>
        /// Case-insensitive ("common", "Rare", ...); anything else is Unknown.
        /// </summary>
        public PirateAvatarCategoryType ConvertStringCategoryToEnum(string category)
        {
            if (string.IsNullOrEmpty(category))
            {
                return PirateAvatarCategoryType.Unknown;
            }
            try
            {
                // Trimmed and parsed ignoring case. A numeric string also parses, and IsDefined
                // then turns a number with no named member into Unknown. Unrecognised names throw
                // ArgumentException, which is caught below.
                var parsed = (PirateAvatarCategoryType)Enum.Parse(typeof(PirateAvatarCategoryType), category.Trim(), true);
                return Enum.IsDefined(typeof(PirateAvatarCategoryType), parsed) ? parsed : PirateAvatarCategoryType.Unknown;
            }
            catch (ArgumentException)
            {
                return PirateAvatarCategoryType.Unknown;
            }
        }

        public void CancelUnfinishedAssetRequests()
        {
            foreach (var avatar in _avatars)
            {
                // Each avatar drops its running loads; the avatars themselves and their cached art
                // stay.
                avatar.CancelPendingRequests();
            }
        }

        public IEnumerator<PirateAvatar> GetEnumerator()
        {
            return _avatars.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Add(PirateAvatar avatar)
        {
            _avatars.Add(avatar);
            // Dictionary.Add throws on a duplicate id, so every caller checks IsAvatarExists or
            // TryGetValue first.
            _avatarsById.Add(avatar.Id, avatar);
        }

        private void ApplyCurrentPlayerAvatar(string avatarId)
        {
            // The id was checked when SetCurrentPlayerAvatar started, and no member of this class
            // removes avatars, so the lookup finds it.
            CurrentPlayerAvatar = _avatarsById[avatarId];
            var events = JellyServiceLocator.GameplayEventBus;
            if (events != null)
            {
                events.ReportCurrentPlayerAvatarChanged(CurrentPlayerAvatar);
            }
        }

        private IPirateAvatarAssetBundleManager GetBundleManager(string avatarId)
        {
            // Asked at every load, so an avatar uses the local bundles whenever they can preload
            // its id, and the remote ones otherwise. Before InitializeInventory both are null, and
            // loads answer InventoryIsNotInitialized.
            if (_localManager != null && _localManager.IsPreloadable(avatarId))
            {
                return _localManager;
            }
            return _remoteManager;
        }

        private static void Report(Action<PirateAvatarsInventoryCallResultType> callback, PirateAvatarsInventoryCallResultType result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
