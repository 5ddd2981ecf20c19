/*
 * Shows one of an avatar's three textures on a renderer. Each public method passes a texture
 * selector to Display, which looks the avatar up in the inventory and waits for its icons. It then
 * swaps in the shared regular material, sets the chosen texture and resets the mesh UVs through
 * AtlasManager. Nothing is returned, and any missing piece makes the call do nothing.
 */
using System;
using MideRel;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    /// <summary>
    /// Puts an avatar's face, flag or in-bucket picture on a renderer once its icons have loaded,
    /// showing the whole texture; a target destroyed meanwhile is left alone. An empty id shows the
    /// default avatar.
    /// </summary>
    public class PirateAvatarIconAndFlagDisplayHelper : IPirateAvatarIconAndFlagDisplayHelper
    {
        /// <summary>
        /// Spans the whole texture, from (0,0) to (1,1), so the mesh maps the full picture.
        /// </summary>
        private static readonly Rect FullUv = new Rect(0f, 0f, 1f, 1f);

        public void SetMyPirateAvatarFaceForAvatarObject(Renderer iconRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId)
        {
            Display(iconRenderer, meshFilter, target, pirateAvatarId, icons => icons.PirateFaceTexture);
        }

        public void SetMyPirateAvatarFlagForAvatarObject(Renderer flagRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId)
        {
            Display(flagRenderer, meshFilter, target, pirateAvatarId, icons => icons.PirateFlagTexture);
        }

        public void SetMyPirateAvatarInBucketForAvatarObject(Renderer flagRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId)
        {
            Display(flagRenderer, meshFilter, target, pirateAvatarId, icons => icons.PirateInBucketTexture);
        }

        private static void Display(Renderer targetRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId, Func<PirateAvatarIconsVisualData, Texture2D> pick)
        {
            var inventory = JellyServiceLocator.PirateAvatarsInventory;
            // Checked before the lookup. An empty id still resolves to the default avatar, and the
            // indexer adds an unknown id to the inventory, so the avatar found is not null.
            if (inventory == null || targetRenderer == null)
            {
                return;
            }
            PirateAvatar avatar = inventory[pirateAvatarId];
            if (avatar == null)
            {
                return;
            }
            avatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                // The icons may arrive later, after the target or renderer has been destroyed, so
                // both are checked again here. A failed load leaves the renderer as it was.
                if (callResult != PirateAvatarsInventoryCallResultType.Ok || icons == null || target == null || targetRenderer == null)
                {
                    return;
                }
                var materials = JellyServiceLocator.AvatarMaterials;
                // Without a regular material, the texture goes on whatever material the renderer
                // already has.
                if (materials != null && materials.RegularMaterial != null)
                {
                    targetRenderer.material = materials.RegularMaterial;
                }
                targetRenderer.material.mainTexture = pick(icons);
                if (meshFilter != null)
                {
                    JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(target, FullUv, meshFilter.mesh);
                }
            });
        }
    }
}
