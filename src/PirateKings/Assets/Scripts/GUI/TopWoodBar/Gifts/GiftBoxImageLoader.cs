using System;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using PirateKings.Managers.Caching;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts
{
    /// <summary>
    /// Loads a gift box picture through the file cache and hands it back as a sprite with the box's index.
    /// </summary>
    public class GiftBoxImageLoader
    {
        [Inject]
        public IFileCacheManager FileCacheManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        public void LoadImageData(int giftIndex, string imageUrl, Action<Sprite, int> callback)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }

            CoroutineService.StartCoroutine(FileCacheManager.GetTexture(imageUrl, (texture, success) =>
            {
                if (!success || texture == null)
                {
                    return;
                }
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                callback.SafeInvoke(sprite, giftIndex);
            }));
        }
    }
}
