using UnityEngine;

/// <summary>
/// Tweens the local scale of its transform.
/// </summary>
public class ScaleTween : Vector3JellyTween
{
    protected override Vector3 GetValue(bool local)
    {
        return transform.localScale;
    }

    protected override void SetValue(Vector3 value, bool local)
    {
        transform.localScale = value;
    }
}
