/*
 * Serves pirate avatar assets that ship with the build, so each load completes synchronously
 * instead of downloading. Every Load method resolves the avatar's descriptor from
 * PirateAvatarLocalAssetBundleProviderConfig, memoizing it per avatar id in _loadedDescriptors. It
 * then copies the relevant asset references into a fresh bundle package marked as successfully
 * downloaded, invokes the callback and returns the same fixed request id. The version arguments
 * match the shared interface but do not affect which assets are returned.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.Config;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarLocalAssetBundleManager : IPirateAvatarAssetBundleManager,
        IPirateAvatarLocalAssetBundleManager
    {
        /// <summary>
        /// Returned by every load and stamped on icon packages. Because loads finish before
        /// returning, a caller cannot use this id to tell requests apart.
        /// </summary>
        private const int LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID = 1;

        private readonly PirateAvatarLocalAssetBundleProviderConfig _config;
        /// <summary>
        /// Keyed by avatar id and filled lazily by LoadAvatarDescriptor, so the config array is
        /// scanned at most once per id.
        /// </summary>
        private readonly IDictionary<string, LocalPirateAvatarBundleDescriptor> _loadedDescriptors;


        public PirateAvatarLocalAssetBundleManager(PirateAvatarLocalAssetBundleProviderConfig config)
        {
            _config = config;
            _loadedDescriptors = new Dictionary<string, LocalPirateAvatarBundleDescriptor>();
        }

        public bool IsPirateAvatarIconsAssetsCached(string avatarId, int iconsBundleVersion)
        {
            // Reports cached for any avatar id and version, since these assets are referenced
            // directly by the config rather than fetched.
            return true;
        }

        public int LoadPirateAvatarIconsAssets(string avatarId, int iconsBundleVersion,
            Action<PirateAvatarIconsBundlePackage> callback)
        {
            LocalPirateAvatarBundleDescriptor avatarDescriptor = LoadAvatarDescriptor(avatarId);

            PirateAvatarIconsBundlePackage avatarIconsPackage = CreateIconsPackageFromDescriptor(avatarDescriptor);
            // The callback runs synchronously here, so it receives the package before this method
            // returns the request id.
            callback.SafeInvoke(avatarIconsPackage);

            return LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID;
        }

        public int LoadPirateAvatarStandPose(string avatarId, int iconsBundleVersion,
            Action<PirateAvatarStandPosePackage> callback)
        {
            LocalPirateAvatarBundleDescriptor avatarDescriptor = LoadAvatarDescriptor(avatarId);

            PirateAvatarStandPosePackage poseAvatarPackage = CreateStandPosePackageFromDescriptor(avatarDescriptor);
            callback.SafeInvoke(poseAvatarPackage);

            return LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID;
        }

        public int LoadPirateAvatarCharacterPrefab(string avatarId, int characterBundleVersion,
            Action<PirateAvatarCharacterPrefabPackage> callback)
        {
            LocalPirateAvatarBundleDescriptor avatarDescriptor = LoadAvatarDescriptor(avatarId);

            PirateAvatarCharacterPrefabPackage charactePackage = CreateCharacterPrefabPackageFromDescriptor(avatarDescriptor);
            callback.SafeInvoke(charactePackage);

            return LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID;
        }

        public bool IsPreloadable(string avatarId)
        {
            // An avatar counts as preloadable exactly when the config has a descriptor with this
            // id.
            return _config.IsAvatarLocal(avatarId);
        }

        public int GetVersionOfPreloadable(string avatarId)
        {
            // Returns -1 for an id the config does not know.
            return _config.GetAvatarVersion(avatarId);
        }

        private PirateAvatarIconsBundlePackage CreateIconsPackageFromDescriptor(
            LocalPirateAvatarBundleDescriptor descriptor)
        {
            return new PirateAvatarIconsBundlePackage()
            {
                OriginalRequestId = LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID,
                PirateFaceTexture = descriptor.PirateFaceTexture,
                PirateFlagTexture = descriptor.PirateFlagTexture,
                PirateInBucketTexture = descriptor.PirateInBucketTexture,
                IsDownloadedSuccessfully = true
            };
        }

        private PirateAvatarStandPosePackage CreateStandPosePackageFromDescriptor(
            LocalPirateAvatarBundleDescriptor descriptor)
        {
            return new PirateAvatarStandPosePackage
            {
                IsDownloadedSuccessfully = true,
                PirateStandPoseSprite = descriptor.PirateStandPoseSprite
            };
        }


        private PirateAvatarCharacterPrefabPackage CreateCharacterPrefabPackageFromDescriptor(
            LocalPirateAvatarBundleDescriptor descriptor)
        {
            return new PirateAvatarCharacterPrefabPackage
            {
                IsDownloadedSuccessfully = true,
                PirateCharacterPrefab = descriptor.PirateCharacterPrefab,
                PirateCharacterMaterial = descriptor.PirateCharacterMaterial
            };
        }

        private LocalPirateAvatarBundleDescriptor LoadAvatarDescriptor(string avatarId)
        {
            if (IsAvatarDescriptorLoaded(avatarId))
            {
                return _loadedDescriptors[avatarId];
            }

            // A config miss yields null, and that null is also stored under the id, so later
            // lookups return it without rescanning the config.
            LocalPirateAvatarBundleDescriptor descriptor = _config.GetDescriptorById(avatarId);
            _loadedDescriptors.Add(avatarId, descriptor);
            return descriptor;
        }

        private bool IsAvatarDescriptorLoaded(string avatarId)
        {
            return _loadedDescriptors.ContainsKey(avatarId);
        }
    }
}
