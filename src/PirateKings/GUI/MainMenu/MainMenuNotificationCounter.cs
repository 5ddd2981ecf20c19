/*
 * Shows a notification count badge that hides itself when the count drops to zero.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuNotificationCounter : MonoBehaviour
    {
        public Text _counterText;

        private int _notificationsCount;
        public int NotificationsCount
        {
            get
            {
                return _notificationsCount;
            }
            private set
            {
                _notificationsCount = value;
                // Written with the invariant culture, so the digits never change with the device's
                // locale.
                _counterText.text = _notificationsCount.ToString(CultureInfo.InvariantCulture);
            }
        }

        public void SetNotificationsCount(int notificationsCount)
        {
            NotificationsCount = notificationsCount;
            // The text updates even when the badge hides, so it shows the right number when a
            // positive count brings it back; negative counts also hide it.
            gameObject.SetActive(notificationsCount > 0);
        }
    }
}
