/*
 * Debug panel that keeps the debug toggle's state in a private field.
 */
using UnityEngine.Serialization;
using PirateKings.Debug.AdminPanel.Common;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	public class FacebookDebugPanel : BasicOpenPanel
	{
		private bool _isDebugActive;

		public void OnDebugActivateToggle(bool isDebugActive)
		{
			_isDebugActive = isDebugActive;
		}

		public void OnPermissionFailToggle(bool isOn)
		{
		}
	}
}
