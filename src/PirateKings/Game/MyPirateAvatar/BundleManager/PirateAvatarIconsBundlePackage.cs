using MideRel.DownloadableContent.Data;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    /// <summary>
    /// A container class for all the different png icons for the user avatar, divided into 3 categories - Main Avatar Icon / Flag Icon / In Bucket Icon
    /// </summary>
    public class PirateAvatarIconsBundlePackage : AbstractBundlePackage
    {
        /// <summary>
        /// The BundleMember names the asset each property is filled from when the bundle is loaded.
        /// </summary>
        [BundleMember("pirate_avatar_flag")]
        public Texture2D PirateFlagTexture { get; set; }

        [BundleMember("pirate_avatar_face")]
        public Texture2D PirateFaceTexture { get; set; }

        [BundleMember("pirate_avatar_in_bucket")]
        public Texture2D PirateInBucketTexture { get; set; }
    }
}
