using System;
using MideRel;
using MideRel.Textures.Composites;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;

namespace PirateKings.Utils
{
    /// <summary>
    /// Turns a player's Facebook picture or pirate avatar into a sprite for list items.
    /// </summary>
    public static class ProfileImageHelper
    {
        /// <summary>
        /// The picture comes from the address PirateKingsFacebook builds for the scoped id; a failed
        /// load gives the default profile texture. The callback also gets the id back.
        /// </summary>
        public static void GetFacebookProfileImage(string scopedId, Action<Sprite, string> callback)
        {
            JellyServiceLocator.PirateKingsFacebook.LoadProfilePictureForScopedId(scopedId, (TextureLoadData textureData) =>
            {
                if (callback != null)
                {
                    callback(CreateSprite(textureData == null ? null : textureData.Texture), scopedId);
                }
            });
        }

        /// <summary>
        /// Uses the avatar's in-bucket icon; an unknown id falls back to the default avatar.
        /// </summary>
        public static void GetPlayerAvatar(string pirateAvatarId, Action<Sprite> callback)
        {
            var inventory = JellyServiceLocator.PirateAvatarsInventory;
            if (inventory == null)
            {
                return;
            }
            var avatar = !string.IsNullOrEmpty(pirateAvatarId) && inventory.IsAvatarExists(pirateAvatarId)
                ? inventory[pirateAvatarId]
                : inventory.DefaultPirateAvatar;
            if (avatar == null)
            {
                return;
            }
            avatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok && icons != null && callback != null)
                {
                    callback(icons.PirateInBucketSprite);
                }
            });
        }

        private static Sprite CreateSprite(Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }
            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
