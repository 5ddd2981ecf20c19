/// <summary>
/// Promo result giving the promo type and an amount.
/// </summary>
public class PromoCodeResponse : BaseServerResponse
{
	public PromoType PromoType;
	public int Amount;
}
