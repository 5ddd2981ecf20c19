/*
 * Fills a package's properties from local Resources instead of a downloaded bundle. For each
 * public property of the runtime type that GetAssetName names, the name selects a path template
 * and the island level is substituted in. The asset is then loaded asynchronously as the
 * property's type and assigned by reflection. Properties load one at a time, and each waits for
 * its own request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MideRel.DownloadableContent.Data;
using MideRel.Extensions;
using MideRel.Logs;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public abstract class AbstractIslandBundlePackage : AbstractBundlePackage
    {
        protected const string ISLAND_ITEMS_SPRITES = "Level";
        protected const string ISLAND_SKIN = "ground";
        protected const string ISLAND_DATA_JSON = "data";
        protected const string WHEEL_DECALS = "decals";
        protected const string WHEEL_SKIN = "wheel";

        private const string ISLAND_ITEMS_UNFORMATTED = "Sprite Collections/Islands/Level {0} Data/Level {0}";
        private const string ISLAND_SKIN_UNFORMATTED = "Island skins/island_ground_{0}";
        private const string ISLAND_DATA_UNFORMATTED = "Island data/Level {0}";
        private const string WHEEL_DECALS_UNFORMATTED = "Wheel top decals/wheel_{0}_top_decal";
        private const string WHEEL_SKIN_UNFORMATTED = "Wheel Skins/skin_{0}";

        /// <summary>
        /// The keys are the same constants that the subclasses pass to BundleMember, and each value
        /// has a {0} slot for the island level.
        /// </summary>
        private readonly IDictionary<string, string> _propertyToAssetLocalPathMap =
            new Dictionary<string, string>
            {
                { ISLAND_ITEMS_SPRITES, ISLAND_ITEMS_UNFORMATTED },
                { ISLAND_SKIN, ISLAND_SKIN_UNFORMATTED },
                { ISLAND_DATA_JSON, ISLAND_DATA_UNFORMATTED },
                { WHEEL_DECALS, WHEEL_DECALS_UNFORMATTED },
                { WHEEL_SKIN, WHEEL_SKIN_UNFORMATTED }
            };

        public virtual IEnumerator PopulatePackageFromLocalResources(int islandLevel)
        {
            var type = GetType();
            var properties = type.GetProperties();
            foreach (var property in properties)
            {
                var assetName = GetAssetName(property);
                if (assetName.IsNullOrEmpty())
                {
                    continue;
                }

                // A name missing from this map throws KeyNotFoundException, which the try below
                // does not catch.
                var assetLocalPathUnformatted = _propertyToAssetLocalPathMap[assetName];
                // Level 5 with the data template gives "Island data/Level 5". The items template
                // uses {0} twice and gives "Sprite Collections/Islands/Level 5 Data/Level 5".
                var assetLocalPath = string.Format(assetLocalPathUnformatted, islandLevel);

                var request = Resources.LoadAsync(assetLocalPath, property.PropertyType);
                yield return request;
                try
                {
                    // A failed assignment is logged and the loop moves on, which leaves that
                    // property unset.
                    type.InvokeMember(property.Name, BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance, null, this, new object[] {request.asset});
                }
                catch (Exception e)
                {
                    JellyLog.Log("Failed to set member.\n" + e);
                }
            }
        }
    }
}
