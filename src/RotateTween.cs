using UnityEngine;

/// <summary>
/// Tweens the local Euler angles of its transform.
/// </summary>
public class RotateTween : Vector3JellyTween
{
    protected override Vector3 GetValue(bool local)
    {
        return transform.localEulerAngles;
    }

    protected override void SetValue(Vector3 value, bool local)
    {
        transform.localEulerAngles = value;
    }
}
