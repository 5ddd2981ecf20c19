/*
 * Checks an in-memory map from address to texture before starting a loader coroutine, and stores
 * each successful load there when memory caching is requested.
 */
using System;
using System.Collections.Generic;
using MideRel.Textures.Composites;
using UnityEngine;

namespace MideRel.Textures
{
    /// <summary>
    /// Loads textures by address through the service locator's texture loader and, when asked,
    /// keeps each loaded texture in memory for the next request of the same address.
    /// </summary>
    public static class JellyTextureMemoryCacheManager
    {
        /// <summary>
        /// Static and shared by every caller; this class never removes entries.
        /// </summary>
        private static readonly Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>();

        public static void GetTexture(string url, Action<TextureLoadData> resultCallback, float timeoutSeconds, Texture2D fallbackTexture, bool useMemoryCache)
        {
            Texture2D cached;
            // A cached entry that reads as null, such as a destroyed texture, is ignored and
            // loaded again; on a hit the callback runs before this method returns.
            if (useMemoryCache && !string.IsNullOrEmpty(url) && _cache.TryGetValue(url, out cached) && cached != null)
            {
                Report(resultCallback, new TextureLoadData(true, cached));
                return;
            }
            var loader = JellyServiceLocator.TextureUtils.LoadTextureFromUrl(url, (texture, didLoad) =>
            {
                // Fallback results are never stored, so a failed address is retried on the next
                // request.
                if (didLoad && useMemoryCache)
                {
                    _cache[url] = texture;
                }
                Report(resultCallback, new TextureLoadData(didLoad, texture));
            }, timeoutSeconds, fallbackTexture);
            JellyServiceLocator.CoroutineService.StartCoroutine(loader);
        }

        private static void Report(Action<TextureLoadData> resultCallback, TextureLoadData data)
        {
            if (resultCallback != null)
            {
                resultCallback(data);
            }
        }
    }
}
