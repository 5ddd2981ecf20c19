/*
 * Holds five decal GameObjects (button, island, camera, wheel, daily) for an asset bundle package.
 * Each property is tagged with a BundleMember attribute carrying a short key string.
 */
using MideRel.DownloadableContent.Data;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers.AssetBundleManagment.DecalsAssetBundlePackages
{
    public class DecalsBundlePackage : AbstractBundlePackage
    {
        [BundleMember("button")]
        public GameObject ButtonDecal { get; set; }

        [BundleMember("island")]
        public GameObject IslandDecal { get; set; }

        [BundleMember("camera")]
        public GameObject CameraDecal { get; set; }

        [BundleMember("wheel")]
        public GameObject WheelDecal { get; set; }

        [BundleMember("daily")]
        public GameObject DailyDecal { get; set; }
    }
}
