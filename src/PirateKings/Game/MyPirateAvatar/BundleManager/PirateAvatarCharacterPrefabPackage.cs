using MideRel.DownloadableContent.Data;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    /// <summary>
    /// A container class for all the objects that make up the main character visual prefab. 
    /// </summary>
    public class PirateAvatarCharacterPrefabPackage : AbstractBundlePackage
    {
        /// <summary>
        /// Represents the Material that should be used by the avatar character prefab.
        /// </summary>
        [BundleMember("pirate_avatar_material")]
        public Material PirateCharacterMaterial { get; set; }

        /// <summary>
        /// Represents the avatar character prefab.
        /// </summary>
        [BundleMember("pirate_avatar_prefab")]
        public Object PirateCharacterPrefab { get; set; }
    }
}
