/// <summary>
/// The kind of a promo code reward. The server may send other numeric values.
/// </summary>
public enum PromoType
{
    None = 0,
    Cash = 1,
    Spins = 2,
}
