/// <summary>
/// The kind of a promo code reward. The server may send other numeric values.
/// </summary>
public enum PromoType
{
	None = 0,
}
