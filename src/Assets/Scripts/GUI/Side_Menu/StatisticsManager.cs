using UnityEngine;

namespace Assets.Scripts.GUI.Side_Menu
{
	/// <summary>
	/// Keeps the player's statistics from the last login for the statistics
	/// popup; Hide closes the side-menu statistics panel when the inner menu closes.
	/// </summary>
	public class StatisticsManager : JellySingleton<StatisticsManager, StatisticsManager>
	{
		[SerializeField]
		private GameObject _statisticsPanel;

		private Statistics _statistics;

		/// <summary>
		/// Never null: before any update it is an empty set of counts.
		/// </summary>
		public Statistics StatisticsData
		{
			get
			{
				if (_statistics == null)
				{
					_statistics = new Statistics();
				}
				if (_statistics.Attacks == null)
				{
					_statistics.Attacks = new AttackStatistics();
				}
				if (_statistics.Defends == null)
				{
					_statistics.Defends = new AttackStatistics();
				}
				return _statistics;
			}
		}

		/// <summary>
		/// A null set (an answer without statistics) keeps the previous one.
		/// </summary>
		public void UpdateStatistics(Statistics statistics)
		{
			if (statistics == null)
			{
				return;
			}
			_statistics = statistics;
		}

		public void Hide()
		{
			if (_statisticsPanel != null)
			{
				_statisticsPanel.SetActive(false);
			}
		}
	}
}
