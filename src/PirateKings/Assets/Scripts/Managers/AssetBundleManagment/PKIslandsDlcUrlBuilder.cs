/*
 * Builds a bundle download URL by joining the server URL, a platform folder and the bundle name;
 * GetPlatformDirectory returns the Android folder.
 */
using MideRel.DownloadableContent.Interfaces;

namespace PirateKings.Assets.Scripts.Managers.AssetBundleManagment
{
    public class PKIslandsDlcUrlBuilder : IDlcUrlBuilder
    {
        private const string ANDROID_FOLDER = "Android/";
        private const string IOS_FOLDER = "iOS/";
        private const string WEBPLAYER_FOLDER = "WebPlayer/";
        private const string WIN_STANDALONE_FOLDER = "WindowsStandalone/";
        private const string WEBGL_FOLDER = "WebGL/";

        private string GetPlatformDirectory()
        {
            string platformDirectory;
            platformDirectory = ANDROID_FOLDER;
            return platformDirectory;
        }

        public string BuildUrl(string serverUrl,
                               string bundleName,
                               int bundleVersion)
        {
            var platformDirectory = GetPlatformDirectory();
            // No separator is added, so serverUrl must end in '/'. For example, "bundles/" gives
            // "bundles/Android/Island04.unity3d".
            var url = string.Format("{0}{1}{2}", serverUrl, platformDirectory, bundleName);

            return url;
        }
    }
}
