/// <summary>
/// A store product as the billing service lists it: id, price text and currency.
/// </summary>
public class ShopProduct
{
    public string ID;
    public string FormattedPrice;
    public string CurrencyCode;
}
