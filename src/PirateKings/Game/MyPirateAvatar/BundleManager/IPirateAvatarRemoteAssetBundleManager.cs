namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    /// <summary>
    /// Loads avatar bundles from the remote bundle server, as opposed to the local (preloadable) ones.
    /// </summary>
    public interface IPirateAvatarRemoteAssetBundleManager : IPirateAvatarAssetBundleManager
    {
    }
}
