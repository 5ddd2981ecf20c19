using System;
using PirateKings.Framework.Services;
using PirateKings.Managers.Caching;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Utils
{
    /// <summary>
    /// Loads art the server names by URL (through the file cache) and hands it back as a sprite.
    /// </summary>
    public static class DynamicImage
    {
        private const float TIMEOUT_SECONDS = 5f;

        /// <summary>
        /// An empty URL or a failed load calls nothing, so the caller keeps its current art.
        /// </summary>
        public static void SetDynamicImage(string imageUrl, ICoroutineService coroutineService, IFileCacheManager fileCacheManager, Action<Sprite> onSpriteLoaded)
        {
            if (string.IsNullOrEmpty(imageUrl) || coroutineService == null || fileCacheManager == null)
            {
                return;
            }
            coroutineService.StartCoroutine(fileCacheManager.GetTexture(imageUrl, (texture, isLoaded) =>
            {
                if (!isLoaded || texture == null || onSpriteLoaded == null)
                {
                    return;
                }
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                onSpriteLoaded(sprite);
            }, TIMEOUT_SECONDS));
        }
    }
}
