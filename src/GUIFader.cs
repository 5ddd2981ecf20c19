using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows and hides a GUI element with an alpha fade of its renderers. FadeIn activates the
/// object and is a coroutine for the caller to run; FadeOut runs on this object and deactivates
/// it at the end. A tap on the element (OnTouch from the input manager) raises Touched.
/// </summary>
public class GUIFader : MonoBehaviour
{
    public float ShowFadeTime = 0.3f;
    public float HideFadeTime = 0.3f;

    public event Action Touched;

    private bool _hasState;
    private bool _isVisible;
    private int _fadeVersion;

    public bool IsVisible
    {
        get { return _hasState ? _isVisible : gameObject.activeSelf; }
    }

    public bool IsFading { get; private set; }

    public IEnumerator FadeIn(Action callback = null)
    {
        int version = ++_fadeVersion;
        _hasState = true;
        _isVisible = true;
        IsFading = true;
        gameObject.SetActive(true);
        yield return Fade(0f, 1f, ShowFadeTime, version);
        if (version != _fadeVersion)
        {
            yield break;
        }
        IsFading = false;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// modifySortOrder is accepted for the callers; draw order is not modelled.
    /// </summary>
    public void FadeOut(Action callback = null, bool modifySortOrder = false)
    {
        int version = ++_fadeVersion;
        _hasState = true;
        _isVisible = false;
        if (!gameObject.activeInHierarchy)
        {
            IsFading = false;
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
            return;
        }
        IsFading = true;
        StartCoroutine(FadeOutRoutine(callback, version));
    }

    /// <summary>
    /// Hides at once, cancelling any fade in progress.
    /// </summary>
    public void Hide()
    {
        ++_fadeVersion;
        _hasState = true;
        _isVisible = false;
        IsFading = false;
        SetAlpha(0f);
        gameObject.SetActive(false);
    }

    public void OnTouch()
    {
        var handler = Touched;
        if (handler != null)
        {
            handler();
        }
    }

    private IEnumerator FadeOutRoutine(Action callback, int version)
    {
        yield return Fade(1f, 0f, HideFadeTime, version);
        if (version != _fadeVersion)
        {
            yield break;
        }
        IsFading = false;
        gameObject.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator Fade(float from, float to, float duration, int version)
    {
        float elapsed = 0f;
        while (elapsed < duration && version == _fadeVersion)
        {
            SetAlpha(Mathf.Lerp(from, to, elapsed / duration));
            yield return null;
            elapsed += Time.deltaTime;
        }
        if (version == _fadeVersion)
        {
            SetAlpha(to);
        }
    }

    private void SetAlpha(float alpha)
    {
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            var material = renderer.material;
            if (material != null)
            {
                var color = material.color;
                color.a = alpha;
                material.color = color;
            }
        }
    }
}
