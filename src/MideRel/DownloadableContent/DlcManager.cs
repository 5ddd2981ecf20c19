/*
 * Gives each request an id and a progress entry, rebuilds its URL, and runs a coroutine on the
 * shared coroutine service. The coroutine downloads only when no cache file exists for that name
 * and version. It stores the bytes and populates a new package from the bundle, which is null when
 * the data came from cache or is not a bundle. Every request finishes at progress 1 and calls
 * back, with Error set on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MideRel.DownloadableContent.Data;
using MideRel.DownloadableContent.Interfaces;
using UnityEngine;

namespace MideRel.DownloadableContent
{
    /// <summary>
    /// Fetches bundles over WWW from the address the URL builder gives and keeps each downloaded
    /// version under Application.persistentDataPath, so a cached version is not fetched again.
    /// Every request starts at once; the priority flag does not reorder them.
    /// </summary>
    public class DlcManager : IDlcManager
    {
        private const string CACHE_FOLDER = "DownloadableContent";
        private const float DOWNLOADED_PROGRESS = 0.9f;

        /// <summary>
        /// Static so ids stay unique across managers; the first id is 1.
        /// </summary>
        private static int _lastRequestId;

        private readonly IDlcUrlBuilder _urlBuilder;
        /// <summary>
        /// Entries are never removed, so finished requests keep reading 1.
        /// </summary>
        private readonly Dictionary<int, float> _progressByRequestId = new Dictionary<int, float>();

        public DlcManager(IDlcUrlBuilder urlBuilder)
        {
            _urlBuilder = urlBuilder;
        }

        public int GetBundlePackage<T>(BundleDownloadParams downloadParams, Action<T> callback, bool isPrioritized = false) where T : AbstractBundlePackage
        {
            var requestId = ++_lastRequestId;
            // Unknown ids also read 0 in GetProgressByRequestId.
            _progressByRequestId[requestId] = 0f;
            // Overwrites Url on the caller's params; without a builder, the Url the caller set is
            // used as is.
            BuildUrl(downloadParams);
            JellyServiceLocator.CoroutineService.StartCoroutine(LoadBundle(requestId, downloadParams, callback));
            return requestId;
        }

        public bool IsBundleCached(BundleDownloadParams downloadParams)
        {
            // Also overwrites Url, although the cache path depends only on name and version.
            BuildUrl(downloadParams);
            return File.Exists(GetCachePath(downloadParams));
        }

        public float GetProgressByRequestId(int requestId)
        {
            float progress;
            return _progressByRequestId.TryGetValue(requestId, out progress) ? progress : 0f;
        }

        private void BuildUrl(BundleDownloadParams downloadParams)
        {
            if (_urlBuilder != null)
            {
                downloadParams.Url = _urlBuilder.BuildUrl(downloadParams.ServerAddress, downloadParams.BundleName, downloadParams.BundleVersion);
            }
        }

        private IEnumerator LoadBundle<T>(int requestId, BundleDownloadParams downloadParams, Action<T> callback) where T : AbstractBundlePackage
        {
            // Activator needs a public parameterless constructor on T and throws otherwise.
            var package = Activator.CreateInstance<T>();
            package.OriginalRequestId = requestId;
            AssetBundle assetBundle = null;
            var cachePath = GetCachePath(downloadParams);

            // A cached bundle is read from disk; its assets are placeholders anyway.
            if (!File.Exists(cachePath))
            {
                var www = new WWW(downloadParams.Url);
                var startTime = Time.realtimeSinceStartup;
                // The download is polled once per frame.
                while (!www.isDone)
                {
                    // A timeout of 0 or less waits without limit; with 10, the download fails once
                    // 10 real-time seconds pass.
                    if (downloadParams.TimeoutSeconds > 0 && Time.realtimeSinceStartup - startTime > downloadParams.TimeoutSeconds)
                    {
                        package.Error = "Timed out downloading " + downloadParams.Url;
                        break;
                    }
                    yield return null;
                }
                // A timeout message is kept in preference to the WWW error.
                if (package.Error == null && !string.IsNullOrEmpty(www.error))
                {
                    package.Error = www.error;
                }
                if (package.Error == null)
                {
                    // The bytes are written before the bundle is read, so a later request for this
                    // version finds the file even if reading fails.
                    StoreInCache(cachePath, www.bytes);
                    assetBundle = TryGetAssetBundle(www);
                }
            }

            if (package.Error == null)
            {
                // 0.9 marks the download done while the package populates.
                _progressByRequestId[requestId] = DOWNLOADED_PROGRESS;
                // Waits for population; from cache, the package gets a null bundle.
                yield return JellyServiceLocator.CoroutineService.StartCoroutine(package.PopulatePackage(assetBundle));
                if (assetBundle != null)
                {
                    // Unloading with false frees the bundle but keeps assets already loaded from
                    // it.
                    assetBundle.Unload(false);
                }
                package.IsDownloadedSuccessfully = true;
            }

            // Failures also end at 1, so progress alone can't tell success;
            // IsDownloadedSuccessfully and Error do.
            _progressByRequestId[requestId] = 1f;
            if (callback != null)
            {
                callback(package);
            }
        }

        private static AssetBundle TryGetAssetBundle(WWW www)
        {
            try
            {
                // Reading assetBundle can throw on data that is not a bundle; null is returned
                // then.
                return www.assetBundle;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void StoreInCache(string cachePath, byte[] bytes)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                // Null bytes are written as an empty file.
                File.WriteAllBytes(cachePath, bytes ?? new byte[0]);
            }
            catch (Exception e)
            {
                // A failed write is only logged, and the request continues.
                Debug.Log("DlcManager: can't cache bundle at " + cachePath + ": " + e.Message);
            }
        }

        /// <summary>
        /// One file per bundle name and version, e.g. "Island04.unity3d.v3".
        /// </summary>
        private static string GetCachePath(BundleDownloadParams downloadParams)
        {
            var fileName = string.Format("{0}.v{1}", downloadParams.BundleName, downloadParams.BundleVersion);
            // Characters not allowed in file names become '_', so a name containing ':' still
            // gives a valid path.
            foreach (var invalid in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalid, '_');
            }
            // All versions share one folder under persistentDataPath.
            return Path.Combine(Application.persistentDataPath, CACHE_FOLDER, fileName);
        }
    }
}
