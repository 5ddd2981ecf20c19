using MideRel.DownloadableContent.Data;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    /// <summary>
    /// Counter class for the avatar stand pose sprite
    /// </summary>
    public class PirateAvatarStandPosePackage : AbstractBundlePackage
    {
        /// <summary>
        /// Represents the stand pose avatar sprite, should be used only for pirate avatar, and not for the main avatar icon.
        /// </summary>
        [BundleMember("pirate_avatar_stand")]
        public Sprite PirateStandPoseSprite { get; set; }
    }
}
