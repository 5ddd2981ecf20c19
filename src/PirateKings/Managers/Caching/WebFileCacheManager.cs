/*
 * Texture loader for web builds that keeps no local cache. It reports that it can't cache, with a
 * zero-day caching period, and GetTexture downloads each texture through the shared texture loader
 * on every request. The store, lookup and cleanup members of the cache interface do nothing or
 * return empty results.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.MideRel.Textures;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
    public class WebFileCacheManager : BaseFileCacheManager, IFileCacheManager
    {
        #region IFileCacheManager Members
        /// <summary>
        /// Does nothing, so web builds never write textures to disk.
        /// </summary>
        public void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath)
        {
         
        }

        /// <summary>
        /// Applies the same URL checks as the mobile cache. An empty or non-absolute URL is logged
        /// and reported to the callback as a null texture with false, which ends the coroutine.
        /// </summary>
        public IEnumerator GetTexture(string remoteTextureUrl, Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            if (string.IsNullOrEmpty(remoteTextureUrl))
            {
                var e = new ArgumentNullException("remoteTextureUrl");
                LogException(e.Message, e);
                loadCallback.SafeInvoke((Texture2D)null, false);
                yield break;
            }
            if (!Uri.IsWellFormedUriString(remoteTextureUrl, UriKind.Absolute))
            {
                var exceptionMessage = string.Format("Remote texture URI isn't formated properly: {0}", remoteTextureUrl);
                var e = new ArgumentException(exceptionMessage);
                LogException(exceptionMessage, e);
                loadCallback.SafeInvoke((Texture2D)null, false);
                yield break;
            }

            LogTrace(string.Format("WebFileCacheManager:: loading texture: {0},", remoteTextureUrl));
            yield return StartCoroutineInternal(LoadFileFromRemoteSource(loadCallback, remoteTextureUrl, timeoutSeconds, fallbackTexture));
        }
     

        /// <summary>
        /// Reports zero removed files at once and ignores the day count.
        /// </summary>
        public void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback)
        {
            if (resultCallback != null)
                resultCallback(0);
        }

        /// <summary>
        /// Nothing is cached, so lookups report false, and GetLocalPathForFile returns an empty
        /// path.
        /// </summary>
        public bool IsFileCached(string fileName)
        {
            return false;
        }
        public string GetLocalPathForFile(string fileName)
        {
            return string.Empty;
        }
        #endregion

        #region Properties
        public bool CanCacheLocaly
        {
            get { return false; }
        }

        public int CachingPeriodInDays
        {
            get { return 0; }
        }
        #endregion


        #region Helpers

        /// <summary>
        /// Passes the loader's texture and success flag straight to the caller without storing
        /// anything.
        /// </summary>
        private IEnumerator LoadFileFromRemoteSource(Action<Texture2D, bool> resultCallback, string textureRemoteUrl, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            var wasTextureLoaded = false;
            LogTrace(string.Format("WebFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl));
            var textureUtils = JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl(textureRemoteUrl, (t, l) =>
            {
                resultTexture = t;
                wasTextureLoaded = l;
                LogTrace(string.Format("WebFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl));
            }, timeoutSeconds, fallbackTexture));

            resultCallback.Invoke(resultTexture, wasTextureLoaded);
        }
        #endregion


      
    }
}
