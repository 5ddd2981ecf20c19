/// <summary>
/// One store offer: item type, amount, id and price tier, plus display data such as the old price,
/// a free share, item extras and best-value or best-seller flags.
/// </summary>
public class PremiumItem
{
    public InAppType    Type;
    public int          Amount;
    public float        Free;
    public string       ID;
    public int          PriceTier;
    public float        OldItemPrice;
    public bool         IsItemBestValue;    
    public bool         IsItemBestSeller;

    public int          ItemAmountFree;
    public int          ItemDiscountAmount;
}
