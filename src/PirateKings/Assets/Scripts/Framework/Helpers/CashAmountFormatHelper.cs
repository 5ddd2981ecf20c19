/*
 * Extension methods that format integer amounts, either as short K/M text or with digit grouping.
 */
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Helpers
{
    public static class CashAmountFormatHelper
    {
        private const string CASH_FORMAT_STRING = "{0:n0}";

        /// <summary>
        /// Examples: 999 gives "999", 1500 gives "1.5K", 2000 gives "2K", 25300 gives "25.3K" and
        /// 1234567 gives "1.2M". Amounts below 1000, including negatives, are printed unchanged.
        /// </summary>
        public static string GetStringForAmountKM(this int amount)
        {
            if (amount < 1000)
            {
                return amount.ToString();
            }
            if (amount == 1000)
            {
                return "1K";
            }
            if (amount < 10000)
            {
                float floatAmount = amount/1000f;
                string amountString = floatAmount.ToString("#.#") + "K";
                return amountString;
            }

            if (amount < 1000000)
            {
                return (amount / 1000f).ToString("##.#") + "K";
            }
            return (amount / 1000000f).ToString("##.#") + "M";
        }

        public static string GetStringForAmountWithPeriod(this int amount)
        {
            // The outer n0 is applied to a string and has no effect, so the result is
            // amount.ToString("N0").
            return string.Format(CASH_FORMAT_STRING, amount.ToString("N0"));
        }
    }
}
