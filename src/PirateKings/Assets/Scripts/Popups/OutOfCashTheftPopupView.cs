/*
 * SetTheft writes the thief's name and the stolen amount into the popup's texts, logs the message
 * and reports the popup shown. The close button reports the click.
 */
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Popups
{
    /// <summary>
    /// Popup telling the player that a thief took the cash they needed: who and how much.
    /// </summary>
    public class OutOfCashTheftPopupView : BasePopupView
    {
        [SerializeField] private TextMeshProUGUI _thiefNameText = null;
        [SerializeField] private TextMeshProUGUI _stolenAmountText = null;

        public void SetTheft(string thiefName, int stolenAmount)
        {
            // The n0 format adds group separators and no decimals, so 12345 becomes 12,345 under a
            // culture that uses commas.
            string amount = string.Format("{0:n0}", stolenAmount);
            if (_thiefNameText != null) { _thiefNameText.text = thiefName; }
            if (_stolenAmountText != null) { _stolenAmountText.text = amount; }
            Debugger.Log(string.Format("Not enough cash: {0} stole {1} from you", thiefName, amount));
            ReportPopupShown();
        }

        public void OnCloseButtonClicked()
        {
            ReportCloseClicked();
        }
    }
}
