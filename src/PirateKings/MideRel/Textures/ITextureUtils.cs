/*
 * Loads a texture from a URL as an IEnumerator, with the same callback, 5-second timeout and
 * fallback parameters as IFileCacheManager.GetTexture.
 */
using System;

namespace PirateKings.MideRel.Textures
{
    using System.Collections;
    using UnityEngine;

    public interface ITextureUtils
    {
        IEnumerator LoadTextureFromUrl(string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5f, Texture2D fallbackTexture = null);
    }
}
