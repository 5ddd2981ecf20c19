using UnityEngine;

/// <summary>
/// A tween of one float value, reported through OnValueChanged at every step.
/// </summary>
public abstract class FloatJellyTween : JellyTween
{
    public delegate void ValueChangedHandler(float currentValue);

    public ValueChangedHandler OnValueChanged;

    private float _from;
    private float _to;

    /// <summary>
    /// Tweens from one value to another over time seconds after delay seconds; ignoreTimeScale
    /// counts real time instead of game time.
    /// </summary>
    public void Play(float from, float to, float time, Easing.EaseType easeType, float delay = 0f, bool ignoreTimeScale = false)
    {
        _from = from;
        _to = to;
        StartTween(time, easeType, delay, ignoreTimeScale);
    }

    /// <summary>
    /// Plays on the target's T, adding one if it has none.
    /// </summary>
    public static T Play<T>(GameObject target, float from, float to, float time, Easing.EaseType easeType, float delay = 0f) where T : FloatJellyTween
    {
        var tween = target.GetComponent<T>();
        if (tween == null)
        {
            tween = target.AddComponent<T>();
        }
        tween.Play(from, to, time, easeType, delay);
        return tween;
    }

    protected override void ApplyProgress(float easedProgress)
    {
        var handler = OnValueChanged;
        if (handler != null)
        {
            handler(_from + (_to - _from) * easedProgress);
        }
    }
}
