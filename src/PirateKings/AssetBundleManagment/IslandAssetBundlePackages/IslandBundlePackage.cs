/*
 * Adds the island skin texture and the items sprite object to the island data package. After
 * either population path it reads the object's tk2dSpriteCollectionData component.
 */
using System.Collections;
using MideRel;
using MideRel.DownloadableContent.Data;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public class IslandBundlePackage : IslandItemsBundlePackage
    {
        [BundleMember(ISLAND_SKIN)]
        public Texture2D IslandSkin { get; set; }

        [BundleMember(ISLAND_ITEMS_SPRITES)]
        public GameObject IslandItemsSpritesGameObject { get; set; }

        /// <summary>
        /// This is not a bundle member. It is set only after the base population coroutine
        /// finishes, because the GameObject it is read from is assigned there.
        /// </summary>
        public tk2dSpriteCollectionData IslandItemsSprites { get; set; }

        public override IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            var coroutineService = JellyServiceLocator.CoroutineService;
            yield return coroutineService.StartCoroutine(base.PopulatePackage(assetBundle));
            IslandItemsSprites = IslandItemsSpritesGameObject.GetComponent<tk2dSpriteCollectionData>();
        }

        public override IEnumerator PopulatePackageFromLocalResources(int islandLevel)
        {
            var coroutineService = JellyServiceLocator.CoroutineService;
            yield return coroutineService.StartCoroutine(base.PopulatePackageFromLocalResources(islandLevel));
            IslandItemsSprites = IslandItemsSpritesGameObject.GetComponent<tk2dSpriteCollectionData>();
        }
    }
}
