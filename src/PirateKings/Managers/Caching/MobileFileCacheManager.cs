/*
 * Caches remotely hosted textures as PNG files in a subfolder of the app's storage. GetTexture
 * validates the URL and maps it to a local file named after the URL's last path segment. It waits
 * while a cleanup thread runs, then either loads the file from disk or downloads the texture and
 * writes it to the cache. Each cached load stamps the file's last access time. ClearCachedFiles
 * deletes, on a background thread, every file whose last access is older than the given number of
 * days. Cleanup and texture loads coordinate only through IsBusyWithCleaning.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using MideRel;
using MideRel.Extensions;
using PirateKings.MideRel.Textures;
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
    public class MobileFileCacheManager : BaseFileCacheManager, IFileCacheManager
    {
        /// <summary>
        /// Reported through CachingPeriodInDays, for callers choosing a cleanup age.
        /// </summary>
        public const int CACHE_DAYS = 7;
        private const string CACHE_SUBFOLDER_NAME = "ckmcash";

        /// <summary>
        /// Most recent cleanup thread, null until the first cleanup starts. IsBusyWithCleaning
        /// checks whether it is still alive.
        /// </summary>
        private Thread _lastClearThread;
        /// <summary>
        /// Receives the deleted-file count from the thread body, which clears it after invoking it.
        /// </summary>
        private Action<int> _clearCachedFilesResultCallback;

        /// <summary>
        /// Resolved once here for the cleanup thread. The other methods resolve the path again on
        /// each call.
        /// </summary>
        private readonly string _cacheDirectoryPath;

        public MobileFileCacheManager()
        {
            _cacheDirectoryPath = GetCacheDirectoryPath();
        }

        private bool IsBusyWithCleaning
        {
            get { return CheckIsBusyWithCleaning(); }
        }

        #region IFileCacheManager Members

        public void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback)
        {
            // Negative day counts are clamped to 0, and 0 means nothing is deleted. With 7, the
            // cutoff is now minus 7 days, so a file last accessed 10 days ago is removed and one
            // accessed 3 days ago is kept.
            daysFileReminingInCache = Math.Max(0, daysFileReminingInCache);
            TimeSpan deleteRange = TimeSpan.FromDays(daysFileReminingInCache);
            // Only one cleanup runs at a time. A request made while the previous thread is alive
            // is dropped.
            if (IsBusyWithCleaning)
            {
                LogTrace("MobileFileCacheManager is already busy with cleaning cached files");
                resultCallback.SafeInvoke(0);
                return;//is  busy now;
            }
            resultCallback.SafeInvoke(0);
            if (TimeSpan.Zero == deleteRange)
            {
                //nothing to do
                resultCallback.SafeInvoke(0);
                return;
            }
            DateTime dateToDelete = DateTime.Now - deleteRange;
            _clearCachedFilesResultCallback = resultCallback;
            // The cutoff is passed as the thread's parameter and unboxed in
            // ClearCachedFilesThreadBody.
            _lastClearThread = Loom.StartSingleThread(ClearCachedFilesThreadBody, dateToDelete, ThreadPriority.Normal, true);
        }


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
            // The cache key is only the file name, so URLs whose paths end in a/icon.png and
            // b/icon.png share one cached file.
            var localTexturePath = GetLocalPathForRemote(remoteTextureUrl);
            var isCachedLocaly = IsFileCachedLocaly(localTexturePath);
            while (IsBusyWithCleaning)//wait for the local cache to be cleaned befor accessing it
            {
                yield return null;
            }
            LogTrace(string.Format("MobileFileCacheManager:: loading texture: {0}, cached: {1}", remoteTextureUrl, isCachedLocaly));
            yield return StartCoroutineInternal(GetTextureInternal(remoteTextureUrl, localTexturePath, isCachedLocaly, loadCallback, timeoutSeconds, fallbackTexture));
        }



        public string TranslateRemotePathToLocalCachePath(string remoteTextureUrl)
        {
            return GetLocalPathForRemote(remoteTextureUrl);
        }

        /// <summary>
        /// Looks up a bare file name in the cache folder. Always false on web builds.
        /// </summary>
        public bool IsFileCached(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            if (RuntimePlatformHelper.IsWeb)//no support for now
                return false;
            var localFilePath = GetLocalPathForFile(fileName);
            return IsFileCachedLocaly(localFilePath);
        }

        public string GetLocalPathForFile(string fileName)
        {
            var cacheFolder = GetCacheDirectoryPath();
            var path = Path.Combine(cacheFolder, fileName);
            return path;
        }

        /// <summary>
        /// Any existing file is deleted before the PNG encoding is written. On web builds, or with
        /// a null texture or an empty path, nothing happens. I/O errors are logged rather than
        /// thrown.
        /// </summary>
        public void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath)
        {
            if (RuntimePlatformHelper.IsWeb)//no support for now
                return;
            if (texture2D == null || string.IsNullOrEmpty(localTexturePath))
                return;
            try
            {
                if (File.Exists(localTexturePath))
                {
                    File.Delete(localTexturePath);
                }
                File.WriteAllBytes(localTexturePath, texture2D.EncodeToPNG());
            }
            catch (Exception ex)
            {
                LogException(string.Format("Error occured during accessing file {0}", localTexturePath), ex);

            }

        }


        #endregion

        #region Properties       
        public bool CanCacheLocaly
        {
            get { return true; }
        }
        public int CachingPeriodInDays
        {
            get { return CACHE_DAYS; }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Chooses disk or network from the cached flag that GetTexture computed before waiting for
        /// cleanup.
        /// </summary>
        private IEnumerator GetTextureInternal(string remoteTextureUrl, string localTexturePath, bool isCachedLocaly, Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {

            if (isCachedLocaly)
            {
                yield return StartCoroutineInternal(LoadFileFromLocalCache(loadCallback, localTexturePath, timeoutSeconds, fallbackTexture));
            }
            else
            {
                yield return StartCoroutineInternal(LoadAndCacheFileFromRemoteSource(loadCallback, remoteTextureUrl, localTexturePath, timeoutSeconds, fallbackTexture));
            }
        }
        /// <summary>
        /// Runs on the background thread. Files whose FileInfo can't be created are skipped. An
        /// exception while deleting ends the whole loop in the outer catch, and then the callback
        /// is not invoked.
        /// </summary>
        private void ClearCachedFilesThreadBody(object dateToDeleteParam)
        {
            try
            {


                var localCachedFilesToRemoveCount = 0;
                var dateToDelete = (DateTime)dateToDeleteParam;

                var cacheDirectoryPath = _cacheDirectoryPath;
                var cachedFilesList = LoadFilesFromCacheFolder(cacheDirectoryPath);
                foreach (var path in cachedFilesList)
                {
                    FileInfo fileInfo = null;
                    try
                    {
                        fileInfo = new FileInfo(path);
                    }
                    catch (Exception ex)
                    {
                        LogException(string.Format("Can't get access to cached file: {0}", path), ex);
                        continue;
                    }

                    // Compares against the last access time, which UpdateLastAccessTimeForFile
                    // sets on each cached load, so recently used textures survive cleanup.
                    if (fileInfo.LastAccessTime < dateToDelete)
                    {
                        localCachedFilesToRemoveCount++;
                        File.Delete(path);
                    }
                }
                if (_clearCachedFilesResultCallback != null)
                {
                    _clearCachedFilesResultCallback.SafeInvoke(localCachedFilesToRemoveCount);
                    _clearCachedFilesResultCallback = null;

                }
            }
            catch (Exception ex)
            {
                Debugger.Log("Can't delete one of the cached files. Error: " + ex.Message);
            }
        }
        private bool CheckIsBusyWithCleaning()
        {
            if (_lastClearThread == null)
                return false;
            return _lastClearThread.IsAlive;
        }
        private IEnumerator LoadFileFromLocalCache(Action<Texture2D, bool> resultCallback, string localTexturePath, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            var wasTextureLoaded = false;
            LogTrace(string.Format("MobileFileCacheManager:: Load localy cached texture: {0}", localTexturePath));

            var textureUtils = JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl("file://" + localTexturePath, (t, l) =>
            {
                resultTexture = t;
                wasTextureLoaded = l;
                // Refreshing the access time keeps this file from counting as stale in the next
                // cleanup.
                UpdateLastAccessTimeForFile(localTexturePath, DateTime.Now);
                LogTrace(string.Format("MobileFileCacheManager:: Texture {0} loaded from cache", localTexturePath));
            }, timeoutSeconds, fallbackTexture));

            resultCallback.SafeInvoke(resultTexture, wasTextureLoaded);
        }

        /// <summary>
        /// Downloads the texture, stores it under localFilePath when the load succeeded, then hands
        /// the loader's result to the caller.
        /// </summary>
        private IEnumerator LoadAndCacheFileFromRemoteSource(Action<Texture2D, bool> resultCallback, string textureRemoteUrl, string localFilePath, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            var wasTextureLoaded = false;
            LogTrace(string.Format("MobileFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl));
            var textureUtils = JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl(textureRemoteUrl, (t, l) =>
            {
                resultTexture = t;
                wasTextureLoaded = l;
                // Only a texture that actually loaded is stored; the fallback texture is never
                // written under this path.
                if (wasTextureLoaded)
                    StoreTextureInLocalCache(resultTexture, localFilePath);
                LogTrace(string.Format("MobileFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl));
            }, timeoutSeconds, fallbackTexture));

            resultCallback.Invoke(resultTexture, wasTextureLoaded);
        }



        /// <summary>
        /// Sets the timestamp explicitly, because ClearCachedFilesThreadBody compares against it.
        /// Missing files are ignored and errors are logged.
        /// </summary>
        private void UpdateLastAccessTimeForFile(string filePath, DateTime accessTime)
        {
            try
            {
                if (!File.Exists(filePath))
                    return;
                var fileInfo = new FileInfo(filePath);
                fileInfo.LastAccessTime = accessTime;
                fileInfo.Refresh();
            }
            catch (Exception ex)
            {
                LogException(string.Format("Can't update LastAccessTime for file {0}", filePath), ex);
            }

        }

        private bool IsFileCachedLocaly(string fullTextureLocalPath)
        {
            return File.Exists(fullTextureLocalPath);
        }
        private string GetLocalPathForRemote(string textureUrl)
        {
            var textureName = GetFileNameForUri(textureUrl);
            var cacheFolder = GetCacheDirectoryPath();
            var path = Path.Combine(cacheFolder, textureName);
            return path;
        }
        /// <summary>
        /// Returns the last segment of the URI's path, or an empty string when the URI can't be
        /// parsed.
        /// </summary>
        private string GetFileNameForUri(string uri)
        {
            try
            {
                var uriAs = new Uri(uri);
                var ret = Path.GetFileName(uriAs.LocalPath);
                return ret;
            }
            catch (Exception ex)
            {
                LogException(string.Format("Can't get file name from texture URI: {0}", uri), ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// iPhone uses the temporary cache path, while Android and every other platform use the
        /// persistent data path. The combined path is made absolute.
        /// </summary>
        private string GetCacheDirectoryPath()
        {
            var cacheDir = string.Empty;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    cacheDir = Application.persistentDataPath; break;
                case RuntimePlatform.IPhonePlayer:
                    cacheDir = Application.temporaryCachePath;
                    break;
                default:
                    cacheDir = Application.persistentDataPath;
                    break;
            }
            cacheDir = Path.Combine(cacheDir, CACHE_SUBFOLDER_NAME);

            var ret = Path.GetFullPath(cacheDir);

            return ret;
        }

        /// <summary>
        /// Creates the cache folder when it doesn't exist and returns its files. On any error it
        /// logs and returns an empty array, so cleanup treats the failure as an empty cache.
        /// </summary>
        private string[] LoadFilesFromCacheFolder(string folder)
        {
            try
            {
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                return Directory.GetFiles(folder);
            }
            catch (Exception ex)
            {
                LogException(string.Format("Can't load files from cache folder {0}", folder), ex);

            }
            return new string[0];
        }
        #endregion

    }
}
