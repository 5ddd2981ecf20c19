using UnityEngine;

/// <summary>
/// Tweens the position of its transform, local or world.
/// </summary>
public class MoveTween : Vector3JellyTween
{
    protected override Vector3 GetValue(bool local)
    {
        return local ? transform.localPosition : transform.position;
    }

    protected override void SetValue(Vector3 value, bool local)
    {
        if (local)
        {
            transform.localPosition = value;
        }
        else
        {
            transform.position = value;
        }
    }
}
