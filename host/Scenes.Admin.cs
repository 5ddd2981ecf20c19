// The development build's admin panels in scenes 1 and 2: a Debug button opens the master panel, which holds the scene's panels, each with its buttons and toggles.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class GameScenes
{
	static readonly string[] PreloginAdminPanels = { "ServerDebugAdminPanel", "ChangeServerAdminPanel", "ChangeFacebookIdAdminPanel", "FacebookDebugPanel", "LocalNotificationTestPanel" };
	static readonly string[] MainAdminPanels = { "MainAdminPanel", "PreloaderAdminPanel", "DayNightDebugPanel", "SystemInfoDebugPanel" };

	static partial void WireAdmin()
	{
		AdminPanels(MainAdminPanels);
	}

	static partial void WirePreloginAdmin()
	{
		AdminPanels(PreloginAdminPanels);
	}

	// Objects are named after their class; a panel's button or toggle is named "<Panel>.<Method>".
	// MasterAdminController removes itself outside development builds.
	static void AdminPanels(string[] panels)
	{
		var master = AdminPanel(new GameObject("MasterAdminController"), "MasterAdminController");
		var content = (GameObject)Get(master, "_panel");
		foreach (var name in panels)
			AdminPanel(Child(content, name), name);
	}

	// The panel on its object; tapping the object opens and closes its content (inactive until then), which holds a
	// button for each of the panel's own public methods without arguments and a toggle for each taking a bool.
	static Component AdminPanel(GameObject go, string type)
	{
		var panel = go.AddComponent(GameType(type));
		var content = go;
		var toggle = panel.GetType().GetMethod("OnOpenAdminPanel") ?? panel.GetType().GetMethod("OnChangePanelState");
		if (toggle != null)
		{
			var label = go.AddComponent<Text>();
			label.text = "Debug";
			Set(panel, "_openPanelButtonText", label);
			content = Child(go, type + "Content");
			var shown = content;
			go.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				toggle.Invoke(panel, null);
				Debug.Log("Admin panel " + type + (shown.activeSelf ? " opened" : " closed"));
			});
			content.SetActive(false);
			Set(panel, "_panel", content);
		}
		foreach (var m in panel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName))
		{
			var args = m.GetParameters().Select(a => a.ParameterType).ToArray();
			var name = type + "." + m.Name;
			if (args.Length == 0)
			{
				var click = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), panel, m);
				Child(content, name).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
				{
					Debug.Log("Admin button " + name);
					click();
				});
			}
			else if (args.SequenceEqual(new[] { typeof(bool) }))
			{
				var change = (UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), panel, m);
				Child(content, name).AddComponent<Toggle>().onValueChanged.AddListener(on =>
				{
					Debug.Log("Admin toggle " + name + (on ? " on" : " off"));
					change(on);
				});
			}
		}
		return Complete(panel, 0);
	}
}
