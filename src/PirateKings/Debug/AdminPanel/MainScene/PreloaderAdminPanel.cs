/*
 * Preloader debug panel that swaps the registered texture utility and edits two analytics test
 * values kept in SaveManager. On Awake it syncs the texture toggle with the registered service and
 * restores the test toggle. It also fills a dropdown with every event name from
 * CloudAnalyticsEventNames and selects the saved name. The dropdown is visible only while the test
 * toggle is on, and picking an entry saves its text.
 */
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;
using PirateKings.MideRel.Textures;
using PirateKings.CloudAnalytics;
using System.Reflection;

namespace PirateKings.Debug.AdminPanel.MainScene
{
	public class PreloaderAdminPanel : AbstractAdminPanel
	{
		[SerializeField]
		private Toggle _delayedTextureUtilsToggle;

		[SerializeField]
		private Toggle _isDebugIronBeastSenderToggle;

		[SerializeField]
		private Dropdown _IronbeastEventsDropdown;

		private void Awake()
		{
			if (_delayedTextureUtilsToggle != null)
			{
				_delayedTextureUtilsToggle.isOn = IsDelayedTextureToggleChecked();
			}

			if (_isDebugIronBeastSenderToggle != null)
			{
				SetIronBeastSenderToggle(SaveManager.IsTestCloudAnalyticsEventCrash);
			}

			InitIronbeastEventsDropdown();
		}

		private void InitIronbeastEventsDropdown()
		{
			if (_IronbeastEventsDropdown == null)
			{
				return;
			}

			var optionsList = new List<Dropdown.OptionData>();
			var eventNames = GetAllEventNames();
			foreach (var eventName in eventNames)
			{
				var optionData = new Dropdown.OptionData(eventName);
				optionsList.Add(optionData);
			}
			_IronbeastEventsDropdown.AddOptions(optionsList);

			// Only a non-empty saved name changes the selection; otherwise it stays on the
			// dropdown's default entry.
			if(!string.IsNullOrEmpty(SaveManager.CloudAnalyticsEventNameToCrash))
				_IronbeastEventsDropdown.value = eventNames.GetIndexOf(SaveManager.CloudAnalyticsEventNameToCrash);
		}

        private List<string> GetAllEventNames()
        {
            var eventNames = new List<string>();
            // GetFields returns only public fields. GetRawConstantValue throws for a field that is
            // not a constant, so this class must hold only public constants. A non-string constant
            // would be added as null.
            var fields = typeof(CloudAnalyticsEventNames).GetFields();

            foreach (var fieldInfo in fields)
			{
				eventNames.Add(fieldInfo.GetRawConstantValue() as string);
			}

            return eventNames;
        }

        private void SetIronBeastSenderToggle(bool isEnabled)
		{
			_isDebugIronBeastSenderToggle.isOn = isEnabled;

			if (_IronbeastEventsDropdown)
			{
				_IronbeastEventsDropdown.gameObject.SetActive(isEnabled);
			}
		}

		private bool IsDelayedTextureToggleChecked()
		{
			ITextureUtils textureUtils = global::MideRel.JellyServiceLocator.IocContainer.Get<ITextureUtils>();
			return textureUtils is DebugTextureUtils;
		}

		/// <summary>
		/// Registers a new instance for ITextureUtils. IsDelayedTextureToggleChecked later reads
		/// the choice back by checking whether the resolved service is a DebugTextureUtils.
		/// </summary>
		public void ChangeTextureUtilsToDelayed(bool isOn)
		{
			if (isOn)
			{
				var debugTextureUtils = new DebugTextureUtils();
				global::MideRel.JellyServiceLocator.IocContainer.Register<ITextureUtils, DebugTextureUtils>(debugTextureUtils);
			}
			else
			{
				var textureUtils = new TextureUtils();
				global::MideRel.JellyServiceLocator.IocContainer.Register<ITextureUtils, TextureUtils>(textureUtils);
			}
		}

		public void IsDebugIronBeastSender(bool isOn)
		{
			SaveManager.IsTestCloudAnalyticsEventCrash = isOn;

			if (_IronbeastEventsDropdown)
			{
				_IronbeastEventsDropdown.gameObject.SetActive(isOn);
			}
		}

		public void OnEventDropdownSelectionChange(int eventIndex)
		{
			SaveManager.CloudAnalyticsEventNameToCrash = _IronbeastEventsDropdown.options[eventIndex].text;
		}
	}
}
