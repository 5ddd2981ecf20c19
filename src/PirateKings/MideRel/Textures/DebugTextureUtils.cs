/*
 * Wraps TextureUtils to log each texture request and its outcome. The request is logged at once,
 * and the wrapped callback logs whether the image loaded and how long it took before passing the
 * texture and flag on unchanged.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PirateKings.MideRel.Textures
{
    /// <summary>
    /// Texture loader for the debug panel: loads like TextureUtils and logs every request and its
    /// outcome.
    /// </summary>
    public class DebugTextureUtils : ITextureUtils
    {
        private readonly TextureUtils _textureUtils = new TextureUtils();

        public IEnumerator LoadTextureFromUrl(string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            UnityEngine.Debug.Log("[DebugTextureUtils] loading " + textureUrl);
            var startTime = Time.realtimeSinceStartup;
            // The start time and the "loading" line are taken when this method is called, not when
            // the returned enumerator first runs, so the logged time includes any delay before the
            // caller starts the coroutine.
            return _textureUtils.LoadTextureFromUrl(textureUrl, (texture, didLoad) =>
            {
                UnityEngine.Debug.Log(string.Format("[DebugTextureUtils] {0} {1} after {2:0.00}s", textureUrl, didLoad ? "loaded" : "failed", Time.realtimeSinceStartup - startTime));
                if (loadCallback != null)
                {
                    loadCallback(texture, didLoad);
                }
            }, maxTimeoutSeconds, fallbackTexture);
        }
    }
}
