using System;

/// <summary>
/// Settings of one vector tween, editable in the inspector: where to, how long, which curve
/// and after what delay. Positions are local.
/// </summary>
[Serializable]
public struct VectorTweenData
{
    public UnityEngine.Vector3 Target;
    public float Time;
    public Easing.EaseType EaseType;
    public float Delay;
}
