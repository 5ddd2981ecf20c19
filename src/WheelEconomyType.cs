/// <summary>
/// What a wheel segment gives. The wheel economy carries it as a lower-case string ("cash"),
/// which WheelSegmentEconomy maps to this enum.
/// </summary>
public enum WheelEconomyType
{
    Attack,
    Spins,
    Shield,
    Steal,
    Cash,
}
