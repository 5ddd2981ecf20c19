/*
 * Holds the map-islands bundle, which contains a sprite-collection object and a JSON asset of
 * island names. After the base fills both bundle members, the tk2dSpriteCollectionData component
 * is taken from the object and the names JSON is parsed into IslandNames. Both derived properties
 * have private setters and are set only here.
 */
using System.Collections;
using MideRel;
using MideRel.DownloadableContent.Data;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers.AssetBundleManagment.IslandsMapAssetBundlePackages
{
    public class MapIslandsBundlePackage : AbstractBundlePackage
    {
        [BundleMember("Map Islands")]
        public GameObject MapIslandSpriteCollection { get; set; }

        [BundleMember("Names")]
        public TextAsset IslandNamesJson { get; set; }

        public tk2dSpriteCollectionData SpriteCollectionData { get; private set; }

        public IslandNames IslandNames { get; private set; }

        public override IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            var coroutineService = JellyServiceLocator.CoroutineService;
            yield return coroutineService.StartCoroutine(base.PopulatePackage(assetBundle));
            SpriteCollectionData = MapIslandSpriteCollection.GetComponent<tk2dSpriteCollectionData>();
            yield return coroutineService.StartCoroutine(JsonUtil.LoadJsonData<IslandNames>(IslandNamesJson.text,
                                                                                            data => IslandNames = data));
        }
    }
}
