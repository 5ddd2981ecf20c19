/*
 * Loads pirate-avatar assets for an avatar id and bundle version, returns an int and delivers each
 * package through a callback. The stand pose uses the icons bundle version and the character
 * prefab uses the character bundle version.
 */
using System;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public interface IPirateAvatarAssetBundleManager
    {
        bool IsPirateAvatarIconsAssetsCached(string avatarId, int iconsBundleVersion);
        int LoadPirateAvatarIconsAssets(string avatarId, int iconsBundleVersion, Action<PirateAvatarIconsBundlePackage> callback);
        int LoadPirateAvatarStandPose(string avatarId, int iconsBundleVersion, Action<PirateAvatarStandPosePackage> callback);
        int LoadPirateAvatarCharacterPrefab(string avatarId, int characterBundleVersion, Action<PirateAvatarCharacterPrefabPackage> callback);
    }
}
