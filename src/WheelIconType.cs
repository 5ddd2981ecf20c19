/// <summary>
/// The symbols on the slot machine's reels.
/// </summary>
public enum WheelIconType
{
    Coin,
    Compass,
    Diamond,
    Barrel,
    Skull,
    Flag,
    Chest,
}
