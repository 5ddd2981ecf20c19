/*
 * Debug panel that fills a label once at Start, one item per line. It shows the operating system,
 * device model, device name and the identifier from JellyUniqueIdentifierUtil. The text is not
 * refreshed afterwards.
 */
using MideRel;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using System.Text;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.MainScene
{
	public class SystemInfoDebugPanel : BasicOpenPanel
	{
		[SerializeField]
		private Text _systemInfoText;

		protected void Start()
		{
			SetupSysInfoText();
		}

		private void SetupSysInfoText()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("OS: " + SystemInfo.operatingSystem);
			sb.AppendLine("Device Model: " + SystemInfo.deviceModel);
			sb.AppendLine("Device Name: " + SystemInfo.deviceName);
			sb.AppendLine("Device Id: " + JellyUniqueIdentifierUtil.GetUniqueIdentifier());

			_systemInfoText.text = sb.ToString();
		}
	}
}
