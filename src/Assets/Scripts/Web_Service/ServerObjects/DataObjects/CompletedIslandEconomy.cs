namespace Assets.Scripts.Web_Service.ServerObjects.DataObjects
{
    /// <summary>
    /// The economy of one completed island, indexed by its upgrade level (pirates bought): the
    /// price of the next pirate and the cash the island yields per day. Read by the
    /// completed-islands feature.
    /// </summary>
    public class CompletedIslandEconomy
    {
        public int IslandIndex;
        public int[] UpgradePrices;
        public int[] DailyIncome;

        public override string ToString()
        {
            return string.Format("CompletedIslandEconomy(island {0}, levels: {1})",
                IslandIndex, UpgradePrices == null ? 0 : UpgradePrices.Length);
        }
    }
}
