using System.Collections.Generic;
using UnityEngine;

namespace MideRel.Textures.Composites
{
    /// <summary>
    /// An atlas texture with its material and the UV rect of every keyed image in it.
    /// </summary>
    public class AtlasPair
    {
        private readonly Dictionary<string, Rect> _rectsByKey = new Dictionary<string, Rect>();

        public Texture2D Texture { get; protected set; }
        public Material Material { get; protected set; }

        protected void AddRect(string key, Rect uvRect)
        {
            if (key != null)
            {
                _rectsByKey[key] = uvRect;
            }
        }

        /// <summary>
        /// Returns null when the key is not in the atlas.
        /// </summary>
        public Rect? GetRectByKey(string key)
        {
            Rect rect;
            if (key != null && _rectsByKey.TryGetValue(key, out rect))
            {
                return rect;
            }
            return null;
        }

        /// <summary>
        /// Gives the renderer the atlas material and maps its mesh's original UVs into the key's
        /// rect; an unknown key leaves the renderer as it is.
        /// </summary>
        public void SetMeshSpriteByKey(MeshRenderer meshRenderer, string key)
        {
            var rect = GetRectByKey(key);
            if (meshRenderer == null || rect == null)
            {
                return;
            }
            meshRenderer.material = Material;
            var helper = meshRenderer.GetComponent<JBTextureAtlasMonoHelper>();
            if (helper == null)
            {
                helper = meshRenderer.gameObject.AddComponent<JBTextureAtlasMonoHelper>();
                helper.SetUV();
            }
            helper.SetUV(rect.Value);
        }
    }
}
