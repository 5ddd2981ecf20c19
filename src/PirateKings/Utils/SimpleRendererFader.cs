/*
 * Fades renderers by writing one alpha into each renderer's material color, with at most one fade
 * coroutine running: every entry point stops the running fade before it changes anything. FadeIn
 * enables the renderers first so the fade can be seen, while FadeOut leaves them enabled until its
 * fade reaches zero. The IsVisible setter skips the animation and sets alpha and enabled state
 * directly.
 */
using System.Collections;
using UnityEngine;

namespace PirateKings.Utils
{
    /// <summary>
    /// Fades a set of renderers in and out by material alpha; they are enabled while visible.
    /// Subclasses add effects in OnFadeIn and OnFadeOut.
    /// </summary>
    public class SimpleRendererFader : MonoBehaviour
    {
        [SerializeField] private Renderer[] _renderers;
        [SerializeField] private float _fadeDuration = 0.25f;

        private bool _isVisible;
        /// <summary>
        /// The running fade or null; StopFade uses it to cancel a fade before another one starts.
        /// </summary>
        private Coroutine _fade;

        /// <summary>
        /// Setting it shows or hides at once, without a fade.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                StopFade();
                _isVisible = value;
                SetAlpha(value ? 1f : 0f);
                SetRenderersEnabled(value);
            }
        }

        public void FadeIn()
        {
            StopFade();
            _isVisible = true;
            SetRenderersEnabled(true);
            OnFadeIn();
            _fade = StartCoroutine(Fade(1f));
        }

        public void FadeOut()
        {
            StopFade();
            _isVisible = false;
            OnFadeOut();
            _fade = StartCoroutine(Fade(0f));
        }

        protected virtual void OnFadeIn()
        {
        }

        protected virtual void OnFadeOut()
        {
        }

        private IEnumerator Fade(float target)
        {
            // Starting from the current alpha lets a reversed fade continue smoothly, e.g. a
            // fade-in stopped at 0.6 fades out from 0.6.
            float start = GetAlpha();
            float elapsed = 0f;
            // Alpha moves linearly with elapsed time: with a 0.25s duration fading 0 to 1, alpha
            // is 0.4 after 0.1s. A duration of zero or less skips the loop and jumps straight to
            // the target.
            while (elapsed < _fadeDuration)
            {
                SetAlpha(Mathf.Lerp(start, target, elapsed / _fadeDuration));
                yield return null;
                elapsed += Time.deltaTime;
            }
            SetAlpha(target);
            // Only a fade to zero disables the renderers; FadeIn enabled them before its fade
            // began.
            if (target <= 0f)
            {
                SetRenderersEnabled(false);
            }
            _fade = null;
        }

        private void StopFade()
        {
            if (_fade != null)
            {
                StopCoroutine(_fade);
                _fade = null;
            }
        }

        private float GetAlpha()
        {
            if (_renderers != null)
            {
                foreach (var renderer in _renderers)
                {
                    if (renderer != null && renderer.material != null)
                    {
                        // Only the first usable renderer is read, since SetAlpha gives all
                        // renderers the same alpha.
                        return renderer.material.color.a;
                    }
                }
            }
            // With no usable renderer the start alpha is the opposite of the new state, because
            // _isVisible was already set: 0 for a fade-in, 1 for a fade-out.
            return _isVisible ? 0f : 1f;
        }

        private void SetAlpha(float alpha)
        {
            if (_renderers == null)
            {
                return;
            }
            foreach (var renderer in _renderers)
            {
                if (renderer != null && renderer.material != null)
                {
                    var color = renderer.material.color;
                    color.a = alpha;
                    renderer.material.color = color;
                }
            }
        }

        private void SetRenderersEnabled(bool enabled)
        {
            if (_renderers == null)
            {
                return;
            }
            foreach (var renderer in _renderers)
            {
                if (renderer != null)
                {
                    renderer.enabled = enabled;
                }
            }
        }
    }
}
