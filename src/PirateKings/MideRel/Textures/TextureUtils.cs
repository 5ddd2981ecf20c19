using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace PirateKings.MideRel.Textures
{
    /// <summary>
    /// Loads an image over WWW (a "file://" address is read from disk). On failure or timeout the
    /// callback gets the fallback texture and false.
    /// </summary>
    public class TextureUtils : ITextureUtils
    {
        private const string FILE_SCHEME = "file://";

        public IEnumerator LoadTextureFromUrl(string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            if (string.IsNullOrEmpty(textureUrl))
            {
                Finish(loadCallback, fallbackTexture, false);
                yield break;
            }

            byte[] bytes = null;
            if (textureUrl.StartsWith(FILE_SCHEME, StringComparison.OrdinalIgnoreCase))
            {
                bytes = ReadLocalFile(textureUrl.Substring(FILE_SCHEME.Length));
            }
            else
            {
                var www = new WWW(textureUrl);
                var startTime = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    // A timeout of zero or less turns the limit off and waits for the download
                    // however long it takes.
                    if (maxTimeoutSeconds > 0f && Time.realtimeSinceStartup - startTime > maxTimeoutSeconds)
                    {
                        break;
                    }
                    yield return null;
                }
                // After a timeout isDone is still false, so bytes stay null and the fallback route
                // is taken.
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    bytes = www.bytes;
                }
            }

            if (bytes == null)
            {
                Finish(loadCallback, fallbackTexture, false);
                yield break;
            }
            Finish(loadCallback, CreateTexture(textureUrl, bytes), true);
        }

        /// <summary>
        /// Bytes the engine cannot decode still give a blank texture: the image arrived.
        /// </summary>
        private static Texture2D CreateTexture(string textureUrl, byte[] bytes)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            // Names the texture after the address's last path segment, e.g. "icon.png".
            texture.name = Path.GetFileName(textureUrl);
            return texture;
        }

        private static byte[] ReadLocalFile(string path)
        {
            try
            {
                // A missing file and any read error both give null, which LoadTextureFromUrl
                // treats as a failed load.
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void Finish(Action<Texture2D, bool> loadCallback, Texture2D texture, bool didLoad)
        {
            if (loadCallback != null)
            {
                loadCallback(texture, didLoad);
            }
        }
    }
}
