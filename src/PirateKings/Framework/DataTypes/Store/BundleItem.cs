/*
 * A bundle entry pairing a resource type with an amount, plus display formatting by type.
 */
using PirateKings.Assets.Scripts.Framework.Helpers;

namespace PirateKings.Framework.DataTypes.Store
{
    public class BundleItem
    {
        public PlayerResourceType Valuable;
        public int Amount;

        public string GetFormatedAmount()
        {
            // Types other than Cash and Spins keep this plain text. Cash 25000 gives "25K"; Spins
            // 1500 gives "1,500".
            var representation = Amount.ToString();
            switch (Valuable)
            {
                case PlayerResourceType.Cash:
                    representation = Amount.GetStringForAmountKM();
                    break;
                case PlayerResourceType.Spins:
                    representation = Amount.GetStringForAmountWithPeriod();
                    break;
            }

            return representation;
        }
    }
}
