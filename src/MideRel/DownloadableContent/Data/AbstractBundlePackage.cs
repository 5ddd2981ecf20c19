using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MideRel.DownloadableContent.Data
{
    /// <summary>
    /// The typed content of a downloaded bundle: every public property marked [BundleMember] is
    /// filled with the bundle's asset of that name. When the bundle holds no such asset (or no bundle
    /// could be opened) a blank placeholder of the property's type is used.
    /// </summary>
    public abstract class AbstractBundlePackage
    {
        public int OriginalRequestId { get; set; }

        public bool IsDownloadedSuccessfully { get; set; }

        public string Error { get; set; }

        public virtual IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var assetName = GetAssetName(property);
                if (assetName == null || !property.CanWrite)
                {
                    continue;
                }
                Object asset = null;
                if (assetBundle != null)
                {
                    var request = assetBundle.LoadAssetAsync(assetName, property.PropertyType);
                    yield return request;
                    asset = request.asset;
                }
                if (asset == null)
                {
                    asset = CreatePlaceholder(assetName, property.PropertyType);
                }
                if (asset != null && property.PropertyType.IsInstanceOfType(asset))
                {
                    property.SetValue(this, asset, null);
                }
            }
        }

        /// <summary>
        /// The bundle asset that fills the property, or null when the property is no bundle member.
        /// </summary>
        protected static string GetAssetName(PropertyInfo property)
        {
            var member = (BundleMemberAttribute)Attribute.GetCustomAttribute(property, typeof(BundleMemberAttribute));
            return member == null ? null : member.Name;
        }

        private static Object CreatePlaceholder(string assetName, Type assetType)
        {
            if (assetType == typeof(GameObject) || assetType == typeof(Object))
            {
                // An asset, not a scene object: inactive and kept across scene loads. A plain Object member is a prefab reference.
                var gameObject = new GameObject(assetName);
                gameObject.SetActive(false);
                Object.DontDestroyOnLoad(gameObject);
                return gameObject;
            }
            if (assetType == typeof(Texture2D) || assetType == typeof(Texture))
            {
                return new Texture2D(2, 2) { name = assetName };
            }
            if (assetType == typeof(Sprite))
            {
                return Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            }
            if (assetType == typeof(Material))
            {
                return new Material(Shader.Find("Sprites/Default")) { name = assetName };
            }
            try
            {
                var placeholder = Activator.CreateInstance(assetType) as Object;
                if (placeholder != null)
                {
                    placeholder.name = assetName;
                }
                return placeholder;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
