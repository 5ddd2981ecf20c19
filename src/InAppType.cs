/// <summary>
/// The kind of goods a store item or purchase delivers.
/// </summary>
public enum InAppType
{
    Cash,
    Spins,
    SlotSpins,
    Powerup,
    SpecialOfferBundle,
}
