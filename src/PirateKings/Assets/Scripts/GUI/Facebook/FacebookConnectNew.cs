/*
 * Fills the Facebook connect panel's three reward labels from the login response on Start, and
 * starts the Facebook connection when its button calls ConnectToFB.
 */
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook
{
    public class FacebookConnectNew : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _spinRewardText;

        [SerializeField]
        private TextMeshProUGUI _cashRewardText;

        [SerializeField]
        private TextMeshProUGUI _starRewardText;

        void Start()
        {
            UpdateText();
        }

        public void ConnectToFB()
        {
            GameManager.Instance.ConnectToFacebook(AnalyticsManager.ExtraData.SettingsFbConnect);
        }

        private void UpdateText()
        {
            var loginVars = LoginResponseContainer.LoginResponse.Variables;
            // "N0" gives group separators and no decimals, so 12500 shows as "12,500" in an
            // English culture; the spin count is shown unformatted.
            string formattedCash = loginVars.fb_connect_cash_bonus.ToString("N0");
            string formattedRankPoints = loginVars.fb_connect_rank_point_bonus.ToString("N0");
            string spinRewardAmount = loginVars.fb_connect_spin_bonus.ToString();

            _spinRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetSpinsFormat, spinRewardAmount);
            // The star label shows the rank point bonus.
            _starRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetStarsFormat, formattedRankPoints);
            _cashRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetCashFormat, formattedCash);
        }
    }
}
