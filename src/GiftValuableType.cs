/// <summary>
/// The valuable a gift carries.
/// </summary>
public enum GiftValuableType
{
    Unknown = 0,
    Cash,
    Shield,
    SlotCoin,
    Spins,
}
