/*
 * Declares the wheel decal and wheel skin textures, which the inherited population coroutines fill
 * under their BundleMember names.
 */
using MideRel.DownloadableContent.Data;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public class IslandWheelBundlePackage : AbstractIslandBundlePackage
    {
        [BundleMember(WHEEL_DECALS)]
        public Texture2D WheelDecals { get; set; }

        [BundleMember(WHEEL_SKIN)]
        public Texture2D WheelSkin { get; set; }
    }
}
