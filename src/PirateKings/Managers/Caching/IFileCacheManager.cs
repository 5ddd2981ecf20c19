/*
 * Local cache for remote textures. GetTexture is an IEnumerator to run as a coroutine; it passes a
 * texture and a bool to its callback, with a 5-second default timeout and an optional fallback
 * texture. ClearCachedFiles reports an int through its callback.
 */
using UnityEngine;
using System.Collections;
using System;

namespace PirateKings.Managers.Caching
{
    public interface IFileCacheManager
    {
        bool CanCacheLocaly { get; }
        int CachingPeriodInDays { get; }

        void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback);
        
        IEnumerator GetTexture(string remoteTextureUrl, Action<Texture2D, bool> callback, float timeoutSeconds = 5f, Texture2D fallbackTexture = null);
        bool IsFileCached(string fileName);
        string GetLocalPathForFile(string fileName);
        void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath);
    }
}
