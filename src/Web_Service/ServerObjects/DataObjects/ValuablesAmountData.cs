/*
 * One valuable type and its amount inside a gift; ToString prints a header line followed by the
 * type and the amount, each ended by AppendLine.
 */
using System.Text;

using MideRel.Extensions;

namespace Web_Service.ServerObjects.DataObjects
{
    public class ValuablesAmountData
    {
        public GiftValuableType Valuable;
        public int Amount;

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("ValuablesAmountData:");
            sb.AppendLine("Valuable = " + Valuable);                                                sb.AppendLine("Amount = " + Amount);
            
            return sb.ToString();
        }
    }
}
