/*
 * Holds one avatar's data and fetches its icons, stand pose and character prefab through the
 * bundle manager the provider returns for its id, asked anew on every load. Each loaded piece is
 * cached in a field, but failures are not cached, so the next request tries again. Icon requests
 * made while a download runs wait in a list, and FinishIcons answers them all. Every load captures
 * _requestGeneration, and CancelPendingRequests bumps it so late results are ignored.
 */
using System;
using System.Collections.Generic;
using MideRel.DownloadableContent.Data;
using PirateKings.Game.MyPirateAvatar.BundleManager;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    /// <summary>
    /// One pirate avatar: id, category, ownership, and its art loaded on demand from the bundle
    /// manager the inventory picks for it. Loaded art is kept, so later requests answer at once.
    /// </summary>
    public class PirateAvatar
    {
        /// <summary>
        /// Called with the avatar id. A null provider, or one that returns null, makes every load
        /// answer InventoryIsNotInitialized.
        /// </summary>
        private readonly Func<string, IPirateAvatarAssetBundleManager> _bundleManagerProvider;
        /// <summary>
        /// Non-empty only while an icon download is running; the first entry is the caller that
        /// started it.
        /// </summary>
        private readonly List<Action<PirateAvatarsInventoryCallResultType, PirateAvatarIconsVisualData>> _pendingIconCallbacks =
            new List<Action<PirateAvatarsInventoryCallResultType, PirateAvatarIconsVisualData>>();
        private PirateAvatarIconsVisualData _icons;
        private Sprite _standPose;
        private Object _characterPrefab;
        private bool _belongsToUser;

        /// <summary>
        /// Bumped by CancelPendingRequests; a load that finishes under an older value is dropped.
        /// </summary>
        private int _requestGeneration;

        /// <summary>
        /// Raised with the new value whenever ownership changes.
        /// </summary>
        public event Action<bool> BelongsToUserChanged;

        /// <summary>
        /// The inventory builds avatars seen only on other players with isPresentInPlayerInventory
        /// false, category Unknown and position 0.
        /// </summary>
        public PirateAvatar(string id, PirateAvatarCategoryType category, bool belongsToUser, int bundleVersion,
            int positionWithinCategory, bool isPresentInPlayerInventory, Func<string, IPirateAvatarAssetBundleManager> bundleManagerProvider)
        {
            Id = id;
            Category = category;
            _belongsToUser = belongsToUser;
            BundleVersion = bundleVersion;
            PositionWithinCategory = positionWithinCategory;
            IsPresentInPlayerInventory = isPresentInPlayerInventory;
            _bundleManagerProvider = bundleManagerProvider;
        }

        public string Id { get; private set; }

        public PirateAvatarCategoryType Category { get; internal set; }

        public int BundleVersion { get; internal set; }

        public int PositionWithinCategory { get; internal set; }

        /// <summary>
        /// True for avatars from the player's list (owned or not); false for avatars only seen on
        /// other players.
        /// </summary>
        public bool IsPresentInPlayerInventory { get; internal set; }

        public bool BelongsToUser
        {
            get { return _belongsToUser; }
            set
            {
                // Setting the same value raises nothing, so listeners hear only real changes.
                if (_belongsToUser == value)
                {
                    return;
                }
                _belongsToUser = value;
                // Copied to a local so the null check and the call see the same delegate.
                var handler = BelongsToUserChanged;
                if (handler != null)
                {
                    handler(value);
                }
            }
        }

        /// <summary>
        /// Loads the flag, face and in-bucket icons; concurrent requests share one download.
        /// </summary>
        public void GetIconsVisualDataAsync(Action<PirateAvatarsInventoryCallResultType, PirateAvatarIconsVisualData> callback)
        {
            if (_icons != null)
            {
                Answer(callback, PirateAvatarsInventoryCallResultType.Ok, _icons);
                return;
            }
            _pendingIconCallbacks.Add(callback);
            // A download is already running for an earlier caller, and this one is answered when
            // it ends. Example: three calls before the load completes start one
            // LoadPirateAvatarIconsAssets, and all three get the same result.
            if (_pendingIconCallbacks.Count > 1)
            {
                return;
            }
            var manager = GetManager();
            if (manager == null)
            {
                // Answers the one queued callback and empties the list, so a later call starts
                // over.
                FinishIcons(PirateAvatarsInventoryCallResultType.InventoryIsNotInitialized, null);
                return;
            }
            int generation = _requestGeneration;
            manager.LoadPirateAvatarIconsAssets(Id, BundleVersion, package =>
            {
                // Example: generation 0 is captured, then CancelPendingRequests makes it 1. When
                // this load ends, 0 ≠ 1, so its result is neither cached nor reported.
                if (generation != _requestGeneration)
                {
                    return;
                }
                if (!IsLoaded(package))
                {
                    FinishIcons(PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, null);
                    return;
                }
                // Cached before answering, so a callback that asks again gets the icons at once.
                _icons = new PirateAvatarIconsVisualData(package.PirateFlagTexture, package.PirateFaceTexture, package.PirateInBucketTexture);
                FinishIcons(PirateAvatarsInventoryCallResultType.Ok, _icons);
            });
        }

        public void GetStandPoseSprite(Action<PirateAvatarsInventoryCallResultType, Sprite> callback)
        {
            if (_standPose != null)
            {
                Answer(callback, PirateAvatarsInventoryCallResultType.Ok, _standPose);
                return;
            }
            // Unlike icons, stand-pose requests are not shared. Each call made while nothing is
            // cached starts its own load, and the last one to finish sets _standPose.
            var manager = GetManager();
            if (manager == null)
            {
                Answer(callback, PirateAvatarsInventoryCallResultType.InventoryIsNotInitialized, null);
                return;
            }
            int generation = _requestGeneration;
            manager.LoadPirateAvatarStandPose(Id, BundleVersion, package =>
            {
                if (generation != _requestGeneration)
                {
                    return;
                }
                if (!IsLoaded(package))
                {
                    Answer(callback, PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, null);
                    return;
                }
                _standPose = package.PirateStandPoseSprite;
                Answer(callback, PirateAvatarsInventoryCallResultType.Ok, _standPose);
            });
        }

        /// <summary>
        /// Hands out the character prefab (not an instance) for the bucket to instantiate.
        /// </summary>
        public void GetCharacterPrefabRef(Action<PirateAvatarsInventoryCallResultType, Object> callback)
        {
            if (_characterPrefab != null)
            {
                Answer(callback, PirateAvatarsInventoryCallResultType.Ok, _characterPrefab);
                return;
            }
            var manager = GetManager();
            if (manager == null)
            {
                Answer(callback, PirateAvatarsInventoryCallResultType.InventoryIsNotInitialized, null);
                return;
            }
            // Same generation check as the icons, so a cancelled load never reaches the callback.
            int generation = _requestGeneration;
            manager.LoadPirateAvatarCharacterPrefab(Id, BundleVersion, package =>
            {
                if (generation != _requestGeneration)
                {
                    return;
                }
                if (!IsLoaded(package))
                {
                    Answer(callback, PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, null);
                    return;
                }
                _characterPrefab = package.PirateCharacterPrefab;
                Answer(callback, PirateAvatarsInventoryCallResultType.Ok, _characterPrefab);
            });
        }

        /// <summary>
        /// Loads still running are dropped: their callbacks never run.
        /// </summary>
        public void CancelPendingRequests()
        {
            _requestGeneration++;
            // The queued icon callbacks are dropped too, so none of them runs and the next icon
            // request starts a fresh download.
            _pendingIconCallbacks.Clear();
        }

        public override string ToString()
        {
            // Example: PirateAvatar(x, Unknown, owned: False, v1).
            return string.Format("PirateAvatar({0}, {1}, owned: {2}, v{3})", Id, Category, BelongsToUser, BundleVersion);
        }

        private IPirateAvatarAssetBundleManager GetManager()
        {
            return _bundleManagerProvider == null ? null : _bundleManagerProvider(Id);
        }

        private static bool IsLoaded(AbstractBundlePackage package)
        {
            // A missing package counts as a failed download.
            return package != null && package.IsDownloadedSuccessfully;
        }

        private void FinishIcons(PirateAvatarsInventoryCallResultType result, PirateAvatarIconsVisualData icons)
        {
            // Copied before clearing so that a callback asking for icons again lands in an empty
            // list instead of altering the list being walked. After a failure, that new call
            // starts another download.
            var callbacks = _pendingIconCallbacks.ToArray();
            _pendingIconCallbacks.Clear();
            foreach (var callback in callbacks)
            {
                Answer(callback, result, icons);
            }
        }

        private static void Answer<T>(Action<PirateAvatarsInventoryCallResultType, T> callback, PirateAvatarsInventoryCallResultType result, T value)
        {
            // Null callbacks are allowed and simply get no answer.
            if (callback != null)
            {
                callback(result, value);
            }
        }
    }
}
