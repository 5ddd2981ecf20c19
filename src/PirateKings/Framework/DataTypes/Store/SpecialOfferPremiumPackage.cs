/*
 * A special offer package as delivered in data, with validity rules and bundle totals.
 */
using System.Collections.Generic;

namespace PirateKings.Framework.DataTypes.Store
{
    public class SpecialOfferPremiumPackage
    {
        public bool IsTimeLimited;
        public int RemainingTime;
        public string ImageURL;
        public string PremiumItemID;
        public bool IsOneTimeOffer;
        public bool IsBanner;
        public List<BundleItem> BundleItems;
        public int SendPushMinutesBeforeEnds;
        public string EndingPushMessage;
        public string ButtonColorA;
        public string ButtonColorB;
        public string StrokeColor;
        public int PriceTier;

        /// <summary>
        /// Only six fields are printed here; bundle items, colors and push settings are left out.
        /// </summary>
        public override string ToString()
        {
            return
                string.Format(
                    "IsTimeLimited: {0}, RemainingTime: {1}, ImageURL: {2}, PremiumItemID: {3}, IsOneTimeOffer: {4}, IsBanner: {5}",
                    IsTimeLimited, RemainingTime, ImageURL, PremiumItemID, IsOneTimeOffer, IsBanner);
        }

        /// <summary>
        /// Banners need an ImageURL. Non-banners need a PremiumItemID and at least one bundle item.
        /// Time-limited offers need RemainingTime above 0.
        /// </summary>
        private bool GetIsValid()
        {
            if (IsBanner && string.IsNullOrEmpty(ImageURL))
            {
                return false;
            }
            if (!IsBanner && string.IsNullOrEmpty(PremiumItemID))
            {
                return false;
            }
            if (!IsBanner)
            {
                if (BundleItems == null || BundleItems.Count <= 0)
                {
                    return false;
                }
            }
            if (IsTimeLimited && RemainingTime <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds amounts across every resource type without conversion, and needs BundleItems to be
        /// non-null.
        /// </summary>
        public int GetBundleTotalAmount()
        {
            int totalAmount = 0;
            foreach (var bundleItem in BundleItems)
            {
                totalAmount += bundleItem.Amount;
            }

            return totalAmount;
        }

        /// <summary>
        /// Example: 5 minutes gives 300.
        /// </summary>
        public double SendPushSecondsBeforeEnds => SendPushMinutesBeforeEnds * 60;

        public bool IsValid => GetIsValid();
    }
}
