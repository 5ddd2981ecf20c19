/*
 * Debug panel that switches FacebookSettings between two app indexes and shows the current app id.
 * The production handler selects index 0 and the development handler index 1. After each change
 * the label re-reads FacebookSettings.AppId.
 */
using Facebook.Unity;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	public class ChangeFacebookIdAdminPanel : BasicOpenPanel 
	{
		[SerializeField]
		private Text _facebookAppIdText;

		protected void Start()
		{
			SetFacebookAppIdText(FacebookSettings.AppId);
		}

		public void OnProductionFacebookId()
		{
			SetFacebookAppIdIndex(0);
		}

		private void SetFacebookAppIdIndex(int index)
		{
			FacebookSettings.SelectedAppIndex = index;
			SetFacebookAppIdText(FacebookSettings.AppId);
		}

		private void SetFacebookAppIdText(string fbAppIdStr)
		{
			_facebookAppIdText.text = fbAppIdStr;
		}

		public void OnDevelopmentFacebookId()
		{
			SetFacebookAppIdIndex(1);
		}
	}
}
