using MideRel.DownloadableContent.Data;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    /// <summary>
    /// A container class for all the object that make up the main character visual prefab. 
    /// </summary>
    public class PirateAvatarCharacterBundlePackage : AbstractBundlePackage
    {
        /// <summary>
        /// Represents the main avatar atlas png
        /// </summary>
        [BundleMember("pirarte_avatar_parts_atlas")]
        public Texture2D PirateCharacterTexture { get; set; }

        /// <summary>
        /// Represents the Material that should be used by the avatar character prefab.
        /// </summary>
        [BundleMember("pirate_avatar_material")]
        public Material PirateCharacterMaterial { get; set; }

        /// <summary>
        /// Represents the spine animation controller the avatar might need.
        /// </summary>
        [BundleMember("pirate_avatar_animation_controller")]
        public Object PirateCharacterSpineAnimationController { get; set; }

        /// <summary>
        /// Represents the avatar character prefab.
        /// </summary>
        [BundleMember("pirate_avatar_prefab")]
        public Object PirateCharacterPrefab { get; set; }
    }
}
