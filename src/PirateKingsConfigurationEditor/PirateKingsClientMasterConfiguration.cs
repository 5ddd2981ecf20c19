/*
 * Builds the client configuration once, on first access to Instance, from two environment
 * variables. The constructor creates Dev, Prod and Secondary entries that share the same server
 * address and build version and differ only in name. It then picks the current entry by name and
 * derives the bundle addresses from the same server address. The address properties append fixed
 * paths to the current configuration's address.
 */
using System;
using System.Collections.Generic;

namespace PirateKingsConfigurationEditor
{
    /// <summary>
    /// The client's build configurations and the one in use. Every address comes from the
    /// GAME_SERVER_ADDRESS setting (the game server's base address, no trailing slash), and the
    /// configuration in use from GAME_CONFIGURATION (Dev, Prod or Secondary; Dev when unset).
    /// </summary>
    public class PirateKingsClientMasterConfiguration
    {
        private static PirateKingsClientMasterConfiguration _instance;

        private readonly List<PirateKingsClientConfiguration> _configurations = new List<PirateKingsClientConfiguration>();

        public static PirateKingsClientMasterConfiguration Instance
        {
            get { return _instance ?? (_instance = new PirateKingsClientMasterConfiguration()); }
        }

        private PirateKingsClientMasterConfiguration()
        {
            // Trailing slashes are trimmed so that appended paths never double them, e.g. "host/"
            // becomes "host" and the analytics address becomes "host/analytics". An unset variable
            // leaves the address empty, so every derived address is just its path.
            string address = (Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS") ?? string.Empty).TrimEnd('/');
            foreach (string name in new[] { "Dev", "Prod", "Secondary" })
            {
                _configurations.Add(new PirateKingsClientConfiguration
                {
                    ConfigurationName = name,
                    PirateKingsServerAddress = address,
                    BuildGameVersion = "3.0.4",
                    BuildGameVersionFormatted = "304",
                    BuildBundleVersionCode = 304
                });
            }
            // Names match case-sensitively. An unknown name makes GetConfiguration return null, so
            // the code falls back to the first entry, Dev.
            CurrentConfiguration = GetConfiguration(Environment.GetEnvironmentVariable("GAME_CONFIGURATION") ?? "Dev") ?? _configurations[0];
            CurrentKeys = new PirateKingsClientKeys
            {
                GpsAppId = "0",
                AppsFlyerDevKey = "local",
                BundleId = "com.local.game",
                OpenGraphNamespace = "game",
                IslandsBundlesServerAddress = address + "/bundles/islands/",
                DecalsBundlesServerAddress = address + "/bundles/decals/",
                PirateAvatarBundlesServerAddress = address + "/bundles/avatars/"
            };
        }

        public PirateKingsClientConfiguration CurrentConfiguration { get; private set; }
        public PirateKingsClientKeys CurrentKeys { get; private set; }

        public bool IsDevelopment
        {
            // Secondary counts as neither development nor production.
            get { return CurrentConfiguration.ConfigurationName == "Dev"; }
        }

        public bool IsProduction
        {
            get { return CurrentConfiguration.ConfigurationName == "Prod"; }
        }

        public string PirateKingsServerBaseAddress
        {
            get { return CurrentConfiguration.PirateKingsServerAddress; }
        }

        public string CloudAnalyticsAddress
        {
            get { return PirateKingsServerBaseAddress + "/analytics"; }
        }

        public string OpenGraphServerBaseAddress
        {
            // Unlike the analytics address, this one ends with a slash.
            get { return PirateKingsServerBaseAddress + "/opengraph/"; }
        }

        public PirateKingsClientConfiguration GetConfiguration(string configurationName)
        {
            return _configurations.Find(c => c.ConfigurationName == configurationName);
        }
    }
}
