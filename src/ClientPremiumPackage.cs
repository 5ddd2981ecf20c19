using System.Collections.Generic;

/// <summary>
/// A store package from the login reply: its id and the premium items it offers.
/// </summary>
public class ClientPremiumPackage
{
    public string ID;
    public List<PremiumItem> Items;

    /// <summary>
    /// Fills the item fields the server leaves out: Free is the free share of an item in percent,
    /// so ItemAmountFree becomes that part of Amount and, when no discount was sent,
    /// ItemDiscountAmount shows the same percentage.
    /// </summary>
    public void PopulateExtraData()
    {
        if (Items == null)
        {
            return;
        }

        foreach (var item in Items)
        {
            if (item == null || item.Free <= 0)
            {
                continue;
            }

            item.ItemAmountFree = (int)System.Math.Round(item.Amount * item.Free / 100f);
            if (item.ItemDiscountAmount == 0)
            {
                item.ItemDiscountAmount = (int)System.Math.Round(item.Free);
            }
        }
    }
}
