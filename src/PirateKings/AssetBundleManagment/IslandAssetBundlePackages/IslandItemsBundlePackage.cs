/*
 * Carries an island's JSON data asset and the IslandData parsed from it. Both population paths
 * first let the base fill IslandDataJson, then run JsonUtil.LoadJsonData on its text and store the
 * result through the callback. IslandData is therefore set only once that second coroutine
 * completes.
 */
using System.Collections;
using MideRel;
using MideRel.DownloadableContent.Data;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public class IslandItemsBundlePackage : AbstractIslandBundlePackage
    {
        [BundleMember(ISLAND_DATA_JSON)]
        public TextAsset IslandDataJson { get; set; }

        /// <summary>
        /// Filled by the parse callback rather than from the bundle.
        /// </summary>
        public IslandData IslandData { get; set; }

        public override IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            var coroutineService = JellyServiceLocator.CoroutineService;
            yield return coroutineService.StartCoroutine(base.PopulatePackage(assetBundle));
            yield return coroutineService.StartCoroutine(JsonUtil.LoadJsonData<IslandData>(IslandDataJson.text, data => IslandData = data));
        }

        public override IEnumerator PopulatePackageFromLocalResources(int islandLevel)
        {
            var coroutineService = JellyServiceLocator.CoroutineService;
            yield return coroutineService.StartCoroutine(base.PopulatePackageFromLocalResources(islandLevel));
            yield return coroutineService.StartCoroutine(JsonUtil.LoadJsonData<IslandData>(IslandDataJson.text, data => IslandData = data));
        }
    }
}
