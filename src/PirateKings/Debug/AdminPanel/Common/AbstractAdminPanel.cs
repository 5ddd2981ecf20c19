/*
 * Base for debug panels opened by one button. OnOpenAdminPanel flips the panel's active state and
 * labels the button "Close" when opening and "Debug" when closing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.Common
{
	public abstract class AbstractAdminPanel : MonoBehaviour
	{
		private const string BUTTON_TEXT_OPEN = "Debug";
		private const string BUTTON_TEXT_CLOSE = "Close";

		[SerializeField]
		private GameObject _panel;
		[SerializeField]
		private Text _openPanelButtonText;

		public void OnOpenAdminPanel()
		{
			var isActive = _panel.activeSelf;
			_panel.SetActive(!isActive);
			_openPanelButtonText.text = isActive ? BUTTON_TEXT_OPEN : BUTTON_TEXT_CLOSE;
		}
	}
}
