/*
 * Holds the promo popup's image URLs and, after Download, the textures. Instances come only from
 * CreateNoButton or CreateWithButton, and a null button URL is what marks the no-button case.
 * Download must itself run as a coroutine. It starts one Load per image on the coroutine service
 * so the images load in parallel under one shared deadline, then polls each frame until every
 * loader has reported. Each Load always reports, with null on error, timeout or bad image bytes,
 * so the wait ends soon after the deadline at the latest.
 */
using System;
using System.Collections;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// The promo popup's images: the content image and, unless the popup has no image button, the
    /// button image, downloaded side by side within a time limit.
    /// </summary>
    public class PromoPopupContentData
    {
        private readonly ICoroutineService _coroutineService;
        private readonly string _contentUrl;
        private readonly string _buttonUrl;

        private PromoPopupContentData(ICoroutineService coroutineService, string contentUrl, string buttonUrl)
        {
            _coroutineService = coroutineService;
            _contentUrl = contentUrl;
            _buttonUrl = buttonUrl;
        }

        /// <summary>
        /// Tests for null, not empty, so CreateWithButton with an empty URL still counts as having
        /// a button.
        /// </summary>
        public bool NoButton { get { return _buttonUrl == null; } }
        public Texture2D ContentImageTexture { get; private set; }
        public Texture2D ButtonImageTexture { get; private set; }

        public static PromoPopupContentData CreateNoButton(ICoroutineService coroutineService, string contentUrl)
        {
            return new PromoPopupContentData(coroutineService, contentUrl, null);
        }

        public static PromoPopupContentData CreateWithButton(ICoroutineService coroutineService, string contentUrl, string buttonUrl)
        {
            return new PromoPopupContentData(coroutineService, contentUrl, buttonUrl);
        }

        /// <summary>Calls back (true, this) once every image arrived, or (false, this) on error or timeout.</summary>
        public IEnumerator Download(Action<bool, PromoPopupContentData> callback, float timeoutSeconds)
        {
            // Uses unscaled time, so a paused timeScale doesn't stall the timeout, e.g. starting
            // at 12.0 with 5 seconds gives a deadline of 17.0.
            float deadline = Time.unscaledTime + timeoutSeconds;
            // With no button, the button side starts as done, so the loop waits only for the
            // content image.
            bool contentDone = false, buttonDone = NoButton;
            _coroutineService.StartCoroutine(Load(_contentUrl, deadline, t => { ContentImageTexture = t; contentDone = true; }));
            if (!NoButton)
            {
                _coroutineService.StartCoroutine(Load(_buttonUrl, deadline, t => { ButtonImageTexture = t; buttonDone = true; }));
            }

            while (!(contentDone && buttonDone))
            {
                yield return null;
            }

            // Success needs the content texture and, with a button, the button texture too; a
            // failed image leaves its property null.
            bool loaded = ContentImageTexture != null && (NoButton || ButtonImageTexture != null);
            // The callback is optional; without one, the textures are still set on this object.
            if (callback != null)
            {
                callback(loaded, this);
            }
        }

        private static IEnumerator Load(string url, float deadline, Action<Texture2D> done)
        {
            using (var www = new WWW(url))
            {
                // Stops waiting at the deadline even if the request has not finished; leaving the
                // using block then disposes the request.
                while (!www.isDone && Time.unscaledTime < deadline)
                {
                    yield return null;
                }

                Texture2D texture = null;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    // The 2 by 2 size is only a starting point, since LoadImage resizes the
                    // texture to the decoded image.
                    texture = new Texture2D(2, 2);
                    // Bytes that don't decode as an image count as a failure, the same as a
                    // network error.
                    if (!texture.LoadImage(www.bytes)) { texture = null; }
                }
                // Called exactly once per Load, which is what lets Download's wait loop finish.
                done(texture);
            }
        }
    }
}
