namespace PirateKingsConfigurationEditor
{
    /// <summary>
    /// The outside service keys and content addresses of the configuration in use.
    /// </summary>
    public class PirateKingsClientKeys
    {
        public string GpsAppId;
        public string AppsFlyerDevKey;
        public string BundleId;
        public string OpenGraphNamespace;
        public string IslandsBundlesServerAddress;
        public string DecalsBundlesServerAddress;
        public string PirateAvatarBundlesServerAddress;
    }
}
