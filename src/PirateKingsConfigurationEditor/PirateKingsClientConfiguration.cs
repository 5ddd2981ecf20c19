namespace PirateKingsConfigurationEditor
{
    /// <summary>
    /// One build configuration: its server and the version the client reports.
    /// </summary>
    public class PirateKingsClientConfiguration
    {
        public string ConfigurationName;
        public string PirateKingsServerAddress;
        public string BuildGameVersion;
        /// <summary>The version as the server reads it: digits only.</summary>
        public string BuildGameVersionFormatted;
        public int BuildBundleVersionCode;
    }
}
