/*
 * Shows the pirate-credit payout for a duplicate avatar from PirateAvatarReceiveSequenceData.
 * Analytics are logged on open and on close, and on close the popup also reports through the
 * gameplay event bus before the base class closes it.
 */
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Popups.Base;
using TMPro;
using UnityEngine;

namespace PirateKings.GUI.Popups
{
    /// <summary>
    /// Shown when a chest gives an avatar the player already owns: the duplicate turns into pirate
    /// credits. Its button (or the back button) closes it.
    /// </summary>
    public class DuplicateAvatarPopup : AbstractPopup
    {
        [SerializeField]
        private TextMeshProUGUI _creditsAddedText;
        [SerializeField]
        private TextMeshProUGUI _totalCreditsText;

        /// <summary>
        /// Set by Show and cleared by Close; while it is null, Close skips analytics and the bus
        /// report.
        /// </summary>
        private PirateAvatarReceiveSequenceData _responseData;

        public override void Show(object data)
        {
            _responseData = data as PirateAvatarReceiveSequenceData;
            if (_responseData == null)
            {
                // Null or any other data type closes the popup at once without reporting.
                Close();
                return;
            }
            // PirateCreditsAmount is treated as the balance before this duplicate: 40 plus 10
            // added shows "+10" and a total of "50".
            var total = _responseData.PirateCreditsAmount + _responseData.CreditAdded;
            if (_creditsAddedText != null)
            {
                _creditsAddedText.text = "+" + _responseData.CreditAdded;
            }
            if (_totalCreditsText != null)
            {
                _totalCreditsText.text = total.ToString();
            }
            Debugger.Log(string.Format("Duplicate pirate {0}: +{1} pirate credits (total {2})",
                _responseData.DuplicateAvatarId, _responseData.CreditAdded, total));
            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.AvatarReceived, PopupTrigger.Chest, _responseData.ChestID);
        }

        /// <summary>
        /// Wired to the popup's button.
        /// </summary>
        public void ButtonGuiClose()
        {
            Close();
        }

        protected override bool Close()
        {
            if (_responseData != null)
            {
                AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.AvatarReceived, AnalyticsManager.ExtraData.PopupClosed, PopupTrigger.Chest, _responseData.ChestID);
                // Reported as NewAvatarPopupClosed with clickedUseNow false. Clearing the data
                // afterwards keeps a second Close from reporting again.
                JellyServiceLocator.GameplayEventBus.ReportNewAvatarPopupClosed(false, _responseData);
                _responseData = null;
            }
            return base.Close();
        }
    }
}
