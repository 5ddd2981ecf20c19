// Scene 2 and prefabs for the avatar, first-time name, statistics, settings, achievements, rating and back-button jobs, wired as the scenes would be.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	// A UI button of a prefab or scene: a tap calls Method on Target (a clone's Target is the clone's own component).
	public class AvatarsClick : MonoBehaviour
	{
		public Component Target;
		public string Method;

		void Awake()
		{
			var button = GetComponent<UnityEngine.UI.Button>() ?? gameObject.AddComponent<UnityEngine.UI.Button>();
			button.onClick.AddListener(() => Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Target, null));
		}
	}

	static GameObject AvatarsButton(GameObject parent, string name, Component target, string method)
	{
		var go = Child(parent, name);
		go.AddComponent<UnityEngine.UI.Button>();
		var click = go.AddComponent<AvatarsClick>();
		click.Target = target;
		click.Method = method;
		return go;
	}

	static partial void PrefabsAvatars()
	{
		// The back button's "leave the game?" popup.
		EngineHost.CreatePrefab("Popups/ExitApplication", go =>
		{
			go.AddComponent<Animator>();
			var view = Complete(go.AddComponent(GameType("ExitApplicationPopupView")), 1);
			AvatarsButton(go, "ExitPlayButton", view, "OnPlayClick");
			AvatarsButton(go, "ExitButton", view, "OnExitClick");
		});
	}

	static partial void WireAvatars()
	{
	}
}
