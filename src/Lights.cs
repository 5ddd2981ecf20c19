using UnityEngine;

/// <summary>
/// The bulbs around the slot machine's sign and the pattern they run.
/// </summary>
public class Lights : MonoBehaviour
{
    public enum AnimationType
    {
        WalkingAnts2,
        WalkingAnts3,
        WalkingAnts3Rev,
        Blink
    }

    public void Animate(AnimationType animationType)
    {
    }
}
