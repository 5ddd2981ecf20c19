/*
 * Fetches pirate avatar asset bundles from a remote server through two DlcManager instances that
 * share one PirateAvatarUrlBuilder. Each load derives a bundle name from the avatar id and wraps
 * the server address, name, version and a fixed timeout in BundleDownloadParams. It hands these
 * with the caller's callback to a manager and returns that manager's request id. Icons go through
 * _dlcManager, while the stand pose and character prefab go through _prioritizedDlcManager with
 * the extra true flag.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using MideRel.DownloadableContent;
using MideRel.DownloadableContent.Data;
using MideRel.DownloadableContent.Interfaces;
using PirateKings.Game.MyPirateAvatar.Config;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarRemoteAssetBundleManager : IPirateAvatarAssetBundleManager,
        IPirateAvatarRemoteAssetBundleManager
    {
        /// <summary>
        /// Passed as the timeout of every BundleDownloadParams built here.
        /// </summary>
        private const int DEFAULT_DOWNLOADING_TIMEOUT = 30;

        private readonly IDlcManager _dlcManager;
        private readonly IDlcManager _prioritizedDlcManager;
        private readonly string _assetBundlesServerBaseAddress;
        private IDictionary<string, int> _avatarsForDownload;
        private readonly IDlcUrlBuilder _pirateAvatarUrlBuilder;
        
        public PirateAvatarRemoteAssetBundleManager(PirateAvatarRemoteAssetBundleProviderConfig config)
        {
            _assetBundlesServerBaseAddress = config.PirateAvatarAssetBundlesAddress;
            _pirateAvatarUrlBuilder = new PirateAvatarUrlBuilder(config.RemoteAssetBundlesUrlFormat,
                config.AndroidPrefix, config.IosPrefix, config.WebGlPrefix, config.WebPlayerPrefix,
                config.WindowsStandalonePrefix);

            _dlcManager = new DlcManager(_pirateAvatarUrlBuilder);
            // A separate instance from _dlcManager, so icon requests are handed to a different
            // manager than stand pose or character requests.
            _prioritizedDlcManager = new DlcManager(_pirateAvatarUrlBuilder);

        }

        public int LoadPirateAvatarIconsAssets(string avatarId, int iconsBundleVersion,
            Action<PirateAvatarIconsBundlePackage> callback)
        {
            var assetBundleName = GetIconsAssetBundleName(avatarId);
            var iconsDlcParams = new BundleDownloadParams(_assetBundlesServerBaseAddress, assetBundleName,
                iconsBundleVersion, DEFAULT_DOWNLOADING_TIMEOUT);
            return _dlcManager.GetBundlePackage(iconsDlcParams, callback);
        }

        public int LoadPirateAvatarStandPose(string avatarId, int iconsBundleVersion,
            Action<PirateAvatarStandPosePackage> callback)
        {
            // The stand pose is read from the same "{id}_icons" bundle as the icons; only the
            // package type and the manager differ.
            var assetBundleName = GetIconsAssetBundleName(avatarId);
            var iconsDlcParams = new BundleDownloadParams(_assetBundlesServerBaseAddress, assetBundleName,
                iconsBundleVersion, DEFAULT_DOWNLOADING_TIMEOUT);
            return _prioritizedDlcManager.GetBundlePackage(iconsDlcParams, callback, true);
        }

        public int LoadPirateAvatarCharacterPrefab(string avatarId, int characterBundleVersion,
            Action<PirateAvatarCharacterPrefabPackage> callback)
        {
            var assetBundleName = GetCharacterAssetBundleName(avatarId);
            var characterDlcParams = new BundleDownloadParams(_assetBundlesServerBaseAddress, assetBundleName,
                characterBundleVersion, DEFAULT_DOWNLOADING_TIMEOUT);
            return _prioritizedDlcManager.GetBundlePackage(characterDlcParams, callback, true);
        }

        public bool IsPirateAvatarIconsAssetsCached(string avatarId, int iconsBundleVersion)
        {
            var assetBundleName = GetIconsAssetBundleName(avatarId);
            // Builds the same URL the download path uses, so Unity's Caching.IsVersionCached can
            // check whether this URL and version are already in the local cache.
            var cachedUrl = _pirateAvatarUrlBuilder.BuildUrl(_assetBundlesServerBaseAddress, assetBundleName, iconsBundleVersion);
            return Caching.IsVersionCached(cachedUrl, iconsBundleVersion);
        }

        private string GetCharacterAssetBundleName(string avatarId)
        {
            // For avatar id "abc" this gives "abc_character"; the icons name below gives
            // "abc_icons".
            return string.Format("{0}_{1}", avatarId, "character");
        }

        private string GetIconsAssetBundleName(string avatarId)
        {
            return string.Format("{0}_{1}", avatarId, "icons");
        }
    }
}
