namespace MideRel.DownloadableContent.Data
{
    /// <summary>
    /// Where a bundle is fetched from and which version of it. Url is filled in by the DLC manager
    /// from its URL builder.
    /// </summary>
    public class BundleDownloadParams
    {
        /// <summary>
        /// timeoutSeconds of zero or less means no time limit.
        /// </summary>
        public BundleDownloadParams(string serverAddress, string bundleName, int bundleVersion, int timeoutSeconds, uint crc = 0)
        {
            ServerAddress = serverAddress;
            BundleName = bundleName;
            BundleVersion = bundleVersion;
            TimeoutSeconds = timeoutSeconds;
            Url = serverAddress + bundleName;
        }

        public string ServerAddress { get; private set; }
        public string BundleName { get; private set; }
        public int BundleVersion { get; private set; }
        public int TimeoutSeconds { get; private set; }
        public string Url { get; set; }
    }
}
