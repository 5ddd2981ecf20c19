/*
 * Loads two assets in turn from one cached asset bundle and times both loads together. It then
 * builds a sprite from the first asset. Start waits on DownloadAB twice. Each DownloadAB call
 * fetches the bundle, loads one named asset of type T asynchronously and passes it to the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Diagnostics;

public class AssetBundleTest : MonoBehaviour {
    public MeshRenderer rend;

    private IEnumerator Start() {
        tk2dSpriteCollectionData spriteCollectionData = null;

        Stopwatch sw = new Stopwatch();
        sw.Start();

        yield return StartCoroutine(DownloadAB<tk2dSpriteCollectionData>("file://D:\\Work\\Unity\\Projects\\TalviVoUnity\\Assets\\AssetBundles\\Island 1-2.unity3d", "Level 1", d => spriteCollectionData = d));
        yield return StartCoroutine(DownloadAB<Texture2D>("file://D:\\Work\\Unity\\Projects\\TalviVoUnity\\Assets\\AssetBundles\\Island 1-2.unity3d", "island_ground_1", d => rend.material.mainTexture = d));

        sw.Stop();
        UnityEngine.Debug.Log(sw.ElapsedMilliseconds);

        var go = new GameObject();
        var sprite = go.AddComponent(typeof(tk2dSprite)) as tk2dSprite;
        // This runs only after both waits, so spriteCollectionData has already been filled by the
        // first callback.
        sprite.SetSprite(spriteCollectionData, 1);
    }

    public IEnumerator DownloadAB<T>(string BundleURL, string assetName, Action<T> callback) where T : UnityEngine.Object {
        // Because the version is fixed at 1, a cached copy of the bundle is reused instead of
        // being fetched again.
        using (WWW www = WWW.LoadFromCacheOrDownload(BundleURL, 1)) {
            yield return www;
            if (www.error != null)
                throw new System.Exception("WWW download had an error:" + www.error);

            AssetBundle bundle = www.assetBundle;

            var result = bundle.LoadAssetAsync(assetName, typeof(T));

            yield return result;
            if (callback !=  null)
                callback(result.asset as T);

            // Unload(false) frees the bundle but keeps the asset that was passed to the callback,
            // so it stays usable.
            bundle.Unload(false);
        }
    }
}
