/*
 * Debug panel that shows the name of the master configuration's current configuration in a label.
 */
using Assets.Scripts.Web_Service;
using PirateKings.Debug.AdminPanel.Common;
using PirateKingsConfigurationEditor;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	public class ChangeServerAdminPanel : BasicOpenPanel
	{
		[SerializeField]
		private Text _currentServerText;

		protected void Start()
		{
			// The name is read once at Start, so the label does not follow later configuration
			// changes.
			string configurationName = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.ConfigurationName;
			SetCurrentServerText(configurationName);
		}

		public void SetNewServerAddress(string serverTypeStr)
		{
		}

		private void SetCurrentServerText(string serverTypeStr)
		{
			_currentServerText.text = serverTypeStr;
		}

		public void SetCustomServerAddress(InputField inputField)
		{
		}
	}
}
