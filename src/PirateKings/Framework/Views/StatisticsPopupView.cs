/*
 * Fills the statistics popup from a Statistics object. ApplyStatistics writes each value into its
 * label as a digit-grouped number. In the same pass it builds one log line of all titles and
 * values, then logs it and reports the popup as shown. Missing data is replaced by
 * default-constructed objects, and a missing label only skips the UI write, so the log always
 * lists every statistic.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// The player statistics popup: attacks and defends, raids, slot and chest winnings.
    /// </summary>
    public class StatisticsPopupView : BasePopupView
    {
        [SerializeField] private Text _attacksBlocked;
        [SerializeField] private Text _attacksDamaged;
        [SerializeField] private Text _attacksDestroyed;
        [SerializeField] private Text _defendsBlocked;
        [SerializeField] private Text _defendsDamaged;
        [SerializeField] private Text _defendsDestroyed;
        [SerializeField] private Text _friendsAttacked;
        [SerializeField] private Text _damageCaused;
        [SerializeField] private Text _timesStolen;
        [SerializeField] private Text _foundTalviVo;
        [SerializeField] private Text _cashStolen;
        [SerializeField] private Text _timesStolenFrom;
        [SerializeField] private Text _cashStolenFrom;
        [SerializeField] private Text _timesAlmostStolenFrom;
        [SerializeField] private Text _cashFromSlot;
        [SerializeField] private Text _totalSlotSpins;
        [SerializeField] private Text _cashFromChest;
        [SerializeField] private Text _timesChestUnlocked;
        [SerializeField] private Text _globalCash;

        /// <summary>
        /// Rebuilt at the start of every ApplyStatistics call. Show appends to it, so Show is only
        /// valid inside that call.
        /// </summary>
        private StringBuilder _shown;

        public void ApplyStatistics(Statistics statistics)
        {
            _shown = new StringBuilder("Statistics:");
            // A null argument, and the null attack and defend groups below, are swapped for fresh
            // default objects so every row is still shown and logged.
            if (statistics == null)
            {
                statistics = new Statistics();
            }
            var attacks = statistics.Attacks ?? new AttackStatistics();
            var defends = statistics.Defends ?? new AttackStatistics();
            Show(_attacksBlocked, "Attacks blocked", attacks.Blocked);
            Show(_attacksDamaged, "Attacks damaged", attacks.Damaged);
            Show(_attacksDestroyed, "Attacks destroyed", attacks.Destroyed);
            Show(_defendsBlocked, "Defends blocked", defends.Blocked);
            Show(_defendsDamaged, "Defends damaged", defends.Damaged);
            Show(_defendsDestroyed, "Defends destroyed", defends.Destroyed);
            Show(_friendsAttacked, "Friends attacked", statistics.FriendsAttackedAmount);
            Show(_damageCaused, "Damage caused", statistics.DamageCausedSum);
            Show(_timesStolen, "Raids", statistics.TimesStolen);
            Show(_foundTalviVo, "Cash Kings found", statistics.FoundTalviVo);
            Show(_cashStolen, "Cash raided", statistics.CashStolenSum);
            Show(_timesStolenFrom, "Times raided", statistics.TimesStolenFrom);
            Show(_cashStolenFrom, "Cash lost to raids", statistics.CashStolenFromSum);
            Show(_timesAlmostStolenFrom, "Raids escaped", statistics.TimesAlmostStolenFrom);
            Show(_cashFromSlot, "Cash from slot", statistics.CashFromSlotSum);
            Show(_totalSlotSpins, "Slot spins", statistics.TotalSlotSpins);
            Show(_cashFromChest, "Cash from chests", statistics.CashFromChestSum);
            Show(_timesChestUnlocked, "Chests unlocked", statistics.TimesChestUnlocked);
            Show(_globalCash, "Total cash", statistics.GlobalCashSum);
            // Logged once after all rows, for example "Statistics: Attacks blocked 3; Attacks
            // damaged 1,204;" and so on through Total cash.
            Debugger.Log(_shown.ToString());
            ReportPopupShown();
        }

        /// <summary>
        /// Wired to the close button.
        /// </summary>
        public void OnCloseClick()
        {
            ReportCloseClicked();
        }

        private void Show(Text label, string title, long value)
        {
            // "N0" groups digits and drops decimals using the current culture: 1234567 becomes
            // "1,234,567" under an English culture.
            var text = value.ToString("N0");
            if (label != null)
            {
                label.text = text;
            }
            // Appended even when the label is missing, which keeps the log complete.
            _shown.Append(' ').Append(title).Append(' ').Append(text).Append(';');
        }
    }
}
