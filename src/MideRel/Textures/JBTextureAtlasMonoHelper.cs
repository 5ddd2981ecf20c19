using UnityEngine;

namespace MideRel.Textures
{
    /// <summary>
    /// Remembers the original UVs of its object's mesh so they can be mapped into an atlas rect and
    /// restored later.
    /// </summary>
    public class JBTextureAtlasMonoHelper : MonoBehaviour
    {
        private Vector2[] _originalUV;

        // A helper the object already carries (not added by AtlasManager) takes the mesh's UVs as it wakes, or when first asked if it has not woken (an inactive object).
        public Vector2[] OriginalUV
        {
            get
            {
                if (_originalUV == null)
                {
                    SetUV();
                }
                return _originalUV;
            }
            private set { _originalUV = value; }
        }

        private void Awake()
        {
            if (_originalUV == null)
            {
                SetUV();
            }
        }

        /// <summary>
        /// Takes the mesh's current UVs as the originals.
        /// </summary>
        public void SetUV()
        {
            var mesh = GetMesh();
            OriginalUV = mesh == null ? new Vector2[0] : (Vector2[])mesh.uv.Clone();
        }

        /// <summary>
        /// Maps the original UVs into uvRect, e.g. u 0.5 into a rect at x 0.25, width 0.25 gives 0.375.
        /// </summary>
        public void SetUV(Rect uvRect)
        {
            var mesh = GetMesh();
            if (mesh == null)
            {
                return;
            }
            var newUV = new Vector2[OriginalUV.Length];
            for (var i = 0; i < newUV.Length; i++)
            {
                newUV[i] = new Vector2(OriginalUV[i].x * uvRect.width + uvRect.x, OriginalUV[i].y * uvRect.height + uvRect.y);
            }
            mesh.uv = newUV;
        }

        public void ResetUV()
        {
            var mesh = GetMesh();
            if (mesh != null && OriginalUV != null)
            {
                mesh.uv = (Vector2[])OriginalUV.Clone();
            }
        }

        private Mesh GetMesh()
        {
            var meshFilter = GetComponent<MeshFilter>();
            return meshFilter == null ? null : meshFilter.mesh;
        }
    }
}
