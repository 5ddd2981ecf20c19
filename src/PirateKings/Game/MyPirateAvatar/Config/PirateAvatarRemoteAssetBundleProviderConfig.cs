/*
 * Supplies the remote bundle settings read by PirateAvatarRemoteAssetBundleManager. These are the
 * server address from the client master configuration, a URL format chosen by the production flag,
 * and fixed per-platform folder prefixes.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Config
{
    /// <summary>
    /// The remote asset file for all the remote bundles of the avatar system
    /// </summary>
    public class PirateAvatarRemoteAssetBundleProviderConfig : MonoBehaviour
    {
        /// <summary>
        /// {0} is the server address, {1} the platform prefix and {2} the bundle name. The dev and
        /// prod formats differ only in the top folder.
        /// </summary>
        private const string REMOTE_ASSET_BUNDLES_DEV_URL_FORMAT = "{0}/DEV_Pirate_Avatars/unity_5_3/{1}/{2}.unity3d";
        private const string REMOTE_ASSET_BUNDLES_PROD_URL_FORMAT = "{0}/Pirate_Avatars/unity_5_3/{1}/{2}.unity3d";
        private const string ANDROID_PREFIX = "android";
        private const string IOS_PREFIX = "ios";
        private const string WEB_GL_PREFIX = "webgl";
        private const string WEB_PLAYER_PREFIX = "webplayer";
        private const string WINDOWS_STANDALONE_PREFIX = "windowsstandalone";

        public string PirateAvatarAssetBundlesAddress
        {
            get
            {

                // Read from the master configuration on each access rather than stored here. The
                // remote manager reads it once in its constructor.
                return PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.CurrentKeys.PirateAvatarBundlesServerAddress;
            }
        }

        public string RemoteAssetBundlesUrlFormat
        {
            get
            {
                // The production flag selects the folder. The remote manager copies the chosen
                // format into its URL builder at construction, so a later flag change does not
                // reach that builder.
                if (PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.IsProduction)
                {
                    return REMOTE_ASSET_BUNDLES_PROD_URL_FORMAT;
                }
                else
                {
                    return REMOTE_ASSET_BUNDLES_DEV_URL_FORMAT;
                }
            }
        }

        public string AndroidPrefix
        {
            get { return ANDROID_PREFIX; }
        }

        public string IosPrefix
        {
            get { return IOS_PREFIX; }
        }

        public string WebGlPrefix
        {
            get { return WEB_GL_PREFIX; }
        }

        public string WebPlayerPrefix
        {
            get { return WEB_PLAYER_PREFIX; }
        }

        public string WindowsStandalonePrefix
        {
            get { return WINDOWS_STANDALONE_PREFIX; }
        }
    }
}
