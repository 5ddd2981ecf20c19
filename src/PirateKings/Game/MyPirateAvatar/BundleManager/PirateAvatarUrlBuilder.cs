/*
 * Turns a server address and bundle name into a platform-specific asset bundle URL. It fills the
 * configured format with the server, a prefix chosen from Application.platform, and the bundle
 * name.
 */
using MideRel.DownloadableContent.Interfaces;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarUrlBuilder : IDlcUrlBuilder
    {
        private readonly string _bundlesUrlFormat;
        private readonly string _androidPrefix;
        private readonly string _iosPrefix;
        private readonly string _webGlPrefix;
        private readonly string _webPlayerPrefix;
        private readonly string _windowsStandalonePrefix;

        public PirateAvatarUrlBuilder(string bundlesUrlFormat, string androidPrefix,
            string iosPrefix, string webGlPrefix, string webPlayerPrefix, string windowsStandalonePrefix)
        {
            _bundlesUrlFormat = bundlesUrlFormat;
            _androidPrefix = androidPrefix;
            _iosPrefix = iosPrefix;
            _webGlPrefix = webGlPrefix;
            _webPlayerPrefix = webPlayerPrefix;
            _windowsStandalonePrefix = windowsStandalonePrefix;
        }

        public string BuildUrl(string serverUrl, string bundleName, int bundleVersion)
        {
            // The placeholders are {0} server, {1} platform prefix and {2} bundle name, and
            // bundleVersion does not appear in the string. With the production format, server "S",
            // Android and bundle "abc_icons" give
            // "S/Pirate_Avatars/unity_5_3/android/abc_icons.unity3d".
            var url = string.Format(_bundlesUrlFormat, serverUrl, GetPlatformPrefix(), bundleName );
            return url;
        }

        private string GetPlatformPrefix()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return _androidPrefix;
                case RuntimePlatform.IPhonePlayer:
                    return _iosPrefix;
                case RuntimePlatform.WindowsWebPlayer:
                    return _webPlayerPrefix;
                case RuntimePlatform.WebGLPlayer:
                    return _webGlPrefix;
                case RuntimePlatform.WindowsPlayer:
                    return _windowsStandalonePrefix;
                // Any platform not listed above, including the editors, falls back to the Android
                // prefix.
                default:
                    return _androidPrefix;
            }
        }
    }
}
