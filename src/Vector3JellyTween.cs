using UnityEngine;

/// <summary>
/// A tween of one Vector3 property of the transform, from its current value to a target.
/// </summary>
public abstract class Vector3JellyTween : JellyTween
{
    /// <summary>
    /// Used by Play() and, for time and curve, by Play(target).
    /// </summary>
    public VectorTweenData TweenData;

    private Vector3 _from;
    private Vector3 _to;
    private bool _local;

    public void Play()
    {
        Play(TweenData);
    }

    public void Play(VectorTweenData data)
    {
        Play(data.Target, data.Time, data.EaseType, data.Delay, true);
    }

    public void Play(Vector3 target)
    {
        Play(target, TweenData.Time, TweenData.EaseType, TweenData.Delay, true);
    }

    /// <summary>
    /// Tweens to target over time seconds after delay seconds; localPosition=false works in
    /// world space (where the property has one).
    /// </summary>
    public void Play(Vector3 target, float time, Easing.EaseType easeType = Easing.EaseType.Linear, float delay = 0f, bool localPosition = true)
    {
        _local = localPosition;
        _from = GetValue(localPosition);
        _to = target;
        StartTween(time, easeType, delay, false);
    }

    /// <summary>
    /// Plays on the target's T, adding one if it has none.
    /// </summary>
    public static T Play<T>(GameObject target, Vector3 to, float time, Easing.EaseType easeType, float delay = 0f, bool localPosition = true) where T : Vector3JellyTween
    {
        var tween = target.GetComponent<T>();
        if (tween == null)
        {
            tween = target.AddComponent<T>();
        }
        tween.Play(to, time, easeType, delay, localPosition);
        return tween;
    }

    protected abstract Vector3 GetValue(bool local);

    protected abstract void SetValue(Vector3 value, bool local);

    protected override void ApplyProgress(float easedProgress)
    {
        SetValue(_from + (_to - _from) * easedProgress, _local);
    }
}
