using System;
using MideRel;
using UnityEngine;

namespace Assets.Scripts.GUI.Side_Menu
{
    /// <summary>
    /// Keeps the player's statistics for the statistics popup (the login's, then the server's each
    /// time they are shown); Hide closes the side-menu statistics panel when the inner menu closes.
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

        /// <summary>
        /// Asks the server for the current statistics, keeps them, then calls done (after a failed
        /// call too, the previous ones kept).
        /// </summary>
        public void Refresh(Action done)
        {
            JellyServiceLocator.CkmClient.GetStatistics(response =>
            {
                UpdateStatistics(response.Statistics);
                done();
            });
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
