using UnityEngine;

/// <summary>
/// Base of the tween components: runs one eased 0-to-1 progress over game time after an
/// optional delay, hands each step to the subclass and calls OnTweenComplete at the end.
/// </summary>
public abstract class JellyTween : MonoBehaviour
{
    public delegate void TweenCompleteHandler();

    public TweenCompleteHandler OnTweenComplete;

    private float _duration;
    private float _delay;
    private float _elapsed;
    private Easing.EaseType _easeType;
    private bool _ignoreTimeScale;
    private bool _isPlaying;

    /// <summary>
    /// Stops where it is, without calling OnTweenComplete.
    /// </summary>
    public void Stop()
    {
        _isPlaying = false;
    }

    protected void StartTween(float duration, Easing.EaseType easeType, float delay, bool ignoreTimeScale)
    {
        _duration = duration;
        _easeType = easeType;
        _delay = delay;
        _ignoreTimeScale = ignoreTimeScale;
        _elapsed = 0f;
        _isPlaying = true;
    }

    /// <summary>
    /// Called with the eased progress: 0 at the start, 1 at the end, possibly beyond in between.
    /// </summary>
    protected abstract void ApplyProgress(float easedProgress);

    protected void Update()
    {
        if (!_isPlaying)
        {
            return;
        }
        float step = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_delay > 0f)
        {
            _delay -= step;
            if (_delay > 0f)
            {
                return;
            }
            step = -_delay;
            _delay = 0f;
        }
        _elapsed += step;
        float progress = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
        ApplyProgress(Easing.EaseCurve.Evaluate(_easeType, progress));
        if (progress >= 1f)
        {
            _isPlaying = false;
            var handler = OnTweenComplete;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
