namespace Assets.Scripts.Web_Service.ServerObjects.DataObjects
{
	/// <summary>
	/// The economy of one completed island, indexed by its upgrade level (pirates bought):
	/// the cash it produces per hour and the price of the next pirate, plus what its bucket holds.
	/// Read by the completed-islands feature; the island is known from its list position.
	/// </summary>
	public class CompletedIslandEconomy
	{
		public int[] ProductionRates;
		public int[] UpgradePrices;
		public int BucketCapacity;

		public override string ToString()
		{
			return string.Format("CompletedIslandEconomy(levels: {0}, capacity: {1})",
				ProductionRates == null ? 0 : ProductionRates.Length, BucketCapacity);
		}
	}
}
