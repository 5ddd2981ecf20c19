/*
 * Adds checks for whether an avatar is locally preloadable and which version it has.
 */
namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public interface IPirateAvatarLocalAssetBundleManager : IPirateAvatarAssetBundleManager
    {
        bool IsPreloadable(string avatarId);
        int GetVersionOfPreloadable(string avatarId);
    }
}
