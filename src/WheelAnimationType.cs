/// <summary>
/// The wheel's win animations.
/// </summary>
public enum WheelAnimationType
{
    Steal,
    Spins,
    Shield
}
