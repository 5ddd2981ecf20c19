/*
 * Binds two notification toggles. The attack/steal toggle starts from the login response's push
 * flag and sends changes through the server client. The general toggle reads and writes the
 * client-side notifications service. Both changes are reported to analytics.
 */
using MideRel;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class NotificationsGuiController : MonoBehaviour
    {
        [SerializeField] private Toggle _attackStealNotificationsToggle;
        [SerializeField] private Toggle _generalNotificationsToggle;

        void Start()
        {
            var isSent = LoginResponseContainer.LoginResponse.IsPushEnabled;
            // Assigning isOn fires the toggle's onValueChanged when the value differs, so if the
            // handlers below are wired to it, Start can invoke them.
            _attackStealNotificationsToggle.isOn = isSent;

            var enabled = JellyServiceLocator.ClientSideNotifications.IsEnabled;
            _generalNotificationsToggle.isOn = enabled;
        }

        public void OnAttackStealToggle(bool isOn)
        {
            // Analytics stores a "disabled" flag, so it receives the inverse of isOn.
            AnalyticsManager.UpdateNotificationPrefs(AnalyticsManager.PlayerData.NotificationsAttackStealDisabled, !isOn);

            var client = JellyServiceLocator.CkmClient;
            client.SetPushNotifications(isOn);
        }

        public void OnGeneralNotificationsToggle(bool isOn)
        {
            JellyServiceLocator.ClientSideNotifications.IsEnabled = isOn;
            AnalyticsManager.UpdateNotificationPrefs(AnalyticsManager.PlayerData.NotificationsGeneralDisabled, !isOn);
        }
    }
}
