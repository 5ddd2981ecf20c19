/*
 * Debug panel that drives the scene's day-night manager. It looks up the manager each time it is
 * enabled, then switches the manager's test mode. It also sets the test hour from a slider and
 * shows that value in a label.
 */
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.MainScene
{
	public class DayNightDebugPanel : BasicOpenPanel
	{
		[SerializeField]
		private Text _sliderTextValueText;

		private DayNightManager _dayNightManager;

		protected void OnEnable()
		{
			_dayNightManager = FindObjectOfType<DayNightManager>();
		}

		public void SetTestState(bool isTest)
		{
			_dayNightManager.IsTest = isTest;
		}

		public void SetTestHour(Slider slider)
		{
			_sliderTextValueText.text = "" + slider.value;
			_dayNightManager._testHour = slider.value;
		}
	}
}
