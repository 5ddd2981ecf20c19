/*
 * Fills a claim progress bar view from the island cash collector singleton: current gold, fill
 * percentage, daily rate and capacity.
 */
using PirateKings.GUI.Popups;

namespace PirateKings.Framework.Helpers
{
    public class ClaimDataSynchronizer
    {
        private readonly ClaimProgressBarView _view;

        public ClaimDataSynchronizer(ClaimProgressBarView view)
        {
            _view = view;
        }

        public void UpdateClaimBarData()
        {
            // Called before the amount and percentage are read below.
            JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldData();
            UpdateGoldAmount(JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.CurrentGoldAmount);
            UpdateGolPercentage(JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPercentage);

            int values = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GetTotalDailyGoldRate();
            // The n0 applied to a string has no effect. Example: 12345 gives "$12,345" inside the
            // rate format, with a comma-grouping culture.
            string rateText = string.Format(StringCollection.RateFormat, $"${values.ToString("N0"):n0}");
            _view.SetGoldRate(rateText);

            int goldCapacity = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GetGoldCapacity();
            string capacityText = $"${goldCapacity.ToString("N0"):n0}";
            _view.SetGoldCapacity(capacityText);
        }

        public void UpdateGoldAmount(int goldAmount)
        {
            string currentGoldText = $"${goldAmount.ToString("N0"):n0}";
            _view.SetCurrentGoldAmount(currentGoldText);
        }

        /// <summary>
        /// The same percentage drives both the bar fill and the claim button state.
        /// </summary>
        public void UpdateGolPercentage(float percentage)
        {
            _view.SetGoldProgressPercentage(percentage);
            _view.UpdateClaimButtonState(percentage);
        }
    }
}
