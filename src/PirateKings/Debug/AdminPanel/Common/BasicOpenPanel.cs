/*
 * Component that shows or hides one assigned panel object, either toggling it or closing it.
 */
using UnityEngine;

namespace PirateKings.Debug.AdminPanel.Common
{
	public class BasicOpenPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject _panel;

		public void OnChangePanelState()
		{
			_panel.SetActive(!_panel.activeSelf);
		}

		public void ClosePanel()
		{
			_panel.SetActive(false);
		}
	}
}
