using System.Collections.Generic;
using System.Linq;
using MideRel.Logs;
using UnityEngine;
using Web_Service;
using Web_Service.ServerObjects;
using Web_Service.ServerObjects.DataObjects;

/// <summary>
/// Tallies what happens on the gift screen. It keeps per-valuable totals of claimed amounts, a
/// count of claims, a running friends count, and the number of distinct gift ids sent.
/// </summary>
public class GiftScreenCloseData
{
    /// <summary>
    /// Backs NumberOfUniqueGiftsSent. The set drops repeated ids.
    /// </summary>
    private HashSet<string> uniqeGiftsSent;

    public GiftScreenCloseData()
    {
        this.uniqeGiftsSent = new HashSet<string>();
    }

    public int NumberOfClaimedGifts { get; private set; }
        
    public int NumberOfUniqueGiftsSent { get; private set; }

    public int NumberOfFriendsSentGift { get; private set; }

    public int NumberOfSpinsClaimed { get; private set; }

    public int NumberOfCashClaimed { get; private set; }

    public int NumberOfShieldsClaimed { get; private set; }

    public int NumberOfCoinsClaimed { get; private set; }

    public void GiftClaimed(ValuablesAmountData valuable)
    {
        // Adds Amount to the matching total. For example, two Spins claims of 5 give
        // NumberOfSpinsClaimed 10. Unknown and unlisted types add no amount.
        switch (valuable.Valuable)
        {
            case GiftValuableType.Unknown:
                break;
            case GiftValuableType.Cash:
                this.NumberOfCashClaimed += valuable.Amount;
                break;
            case GiftValuableType.Spins:
                this.NumberOfSpinsClaimed += valuable.Amount;
                break;
            case GiftValuableType.Shield:
                this.NumberOfShieldsClaimed += valuable.Amount;
                break;
            case GiftValuableType.SlotCoin:
                this.NumberOfCoinsClaimed += valuable.Amount;
                break;
            default:
                Debugger.Log("Invalid GiftValuableType", Debugger.LogLevelType.Log);
                break;
        }

        // This count grows on every call, including Unknown and unrecognised valuables, so it can
        // exceed the claims reflected in the totals.
        this.NumberOfClaimedGifts++;
    }

    public void UpdateNumberOfFriendsSentGift(int numberOfFriends)
    {
        // The caller passes a count, which is accumulated rather than replacing the old value.
        this.NumberOfFriendsSentGift += numberOfFriends;
    }

    public void UPdateNumberOfUniqueGiftsSent(string giftId)
    {
        // A null id or an id already seen leaves the count unchanged. For example, ids "a", "b",
        // "a" give 2.
        if (giftId != null && !this.uniqeGiftsSent.Contains(giftId))
        {
            this.uniqeGiftsSent.Add(giftId);
            this.NumberOfUniqueGiftsSent = uniqeGiftsSent.Count;
        }
    }
}
