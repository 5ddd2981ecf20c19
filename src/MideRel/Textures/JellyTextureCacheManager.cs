/*
 * A coroutine walks the address list and starts one loader coroutine per address through the
 * coroutine service. A shared counter, decremented by each loader's callback, throttles how many
 * run at once. Each loader reads the disk copy when one exists, otherwise the address, and writes
 * a fresh download to disk as PNG. The batch callback fires once, after every started load has
 * reported.
 */
using System;
using System.Collections;
using System.IO;
using MideRel.Textures.Composites;
using UnityEngine;

namespace MideRel.Textures
{
    /// <summary>
    /// Loads a batch of textures, keeping each one on disk under its cache name (below
    /// Application.persistentDataPath) so later sessions read it locally.
    /// </summary>
    public static class JellyTextureCacheManager
    {
        private const string CACHE_FOLDER = "TextureCache";
        private const string FILE_SCHEME = "file://";

        /// <summary>
        /// Coroutine. Textures[i] of the result belongs to urls[i]; an empty address or a failed
        /// load gives the fallback texture. At most maxParallelLoads loads run at once.
        /// </summary>
        public static IEnumerator GetTextures(string[] urls, string[] cachedTextureNames, Action<TexturesLoadData> callback, float timeoutSeconds, Texture2D fallbackTexture, bool useDiskCache, int maxParallelLoads)
        {
            var count = urls == null ? 0 : urls.Length;
            var textures = new Texture2D[count];
            // A limit of zero or less is raised to one, so the wait below cannot block forever.
            var parallelLoads = Math.Max(1, maxParallelLoads);
            var runningLoads = 0;
            for (int i = 0; i < count; i++)
            {
                while (runningLoads >= parallelLoads)
                {
                    yield return null;
                }
                // Empty addresses get the fallback at once and never count against the limit.
                if (string.IsNullOrEmpty(urls[i]))
                {
                    textures[i] = fallbackTexture;
                    continue;
                }
                // A C# for loop shares i across iterations, so the callback needs this copy;
                // without it every load would write to the final index.
                var index = i;
                var cachePath = useDiskCache ? GetCachePath(cachedTextureNames, index) : null;
                runningLoads++;
                JellyServiceLocator.CoroutineService.StartCoroutine(LoadTexture(urls[index], cachePath, timeoutSeconds, fallbackTexture, texture =>
                {
                    textures[index] = texture;
                    runningLoads--;
                }));
            }
            // Waits until every started load has called back, so the array is complete when it is
            // handed over.
            while (runningLoads > 0)
            {
                yield return null;
            }
            if (callback != null)
            {
                callback(new TexturesLoadData(textures));
            }
        }

        private static IEnumerator LoadTexture(string url, string cachePath, float timeoutSeconds, Texture2D fallbackTexture, Action<Texture2D> callback)
        {
            var isCached = cachePath != null && File.Exists(cachePath);
            var address = isCached ? FILE_SCHEME + cachePath : url;
            Texture2D result = null;
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(JellyServiceLocator.TextureUtils.LoadTextureFromUrl(address, (texture, didLoad) =>
            {
                result = texture;
                // Only a successful download is written, so a fallback or a file read from the
                // cache is never stored again.
                if (didLoad && !isCached && cachePath != null)
                {
                    Store(texture, cachePath);
                }
            }, timeoutSeconds, fallbackTexture));
            // Runs after the loader coroutine ends; result stays null if the loader never invoked
            // its callback.
            callback(result);
        }

        private static void Store(Texture2D texture, string cachePath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                File.WriteAllBytes(cachePath, texture.EncodeToPNG());
            }
            catch (Exception e)
            {
                // A write failure is only logged; the loaded texture is still passed on.
                Debug.Log("JellyTextureCacheManager: can't cache texture at " + cachePath + ": " + e.Message);
            }
        }

        private static string GetCachePath(string[] cachedTextureNames, int index)
        {
            // A name list shorter than the address list, or an empty name, turns off disk caching
            // for that index only.
            if (cachedTextureNames == null || cachedTextureNames.Length <= index || string.IsNullOrEmpty(cachedTextureNames[index]))
            {
                return null;
            }
            var fileName = cachedTextureNames[index];
            foreach (var invalid in Path.GetInvalidFileNameChars())
            {
                // For example, the name "a/b.png" becomes "a_b.png", which keeps every entry
                // inside the cache folder.
                fileName = fileName.Replace(invalid, '_');
            }
            return Path.Combine(Application.persistentDataPath, CACHE_FOLDER, fileName);
        }
    }
}
