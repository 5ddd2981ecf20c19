// Scene 2's video-for-a-reward objects (free chest buttons, the raid's video hint, the popup layer) and the video popups' prefabs.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScenes
{
	// A button inside a prefab: the click calls a method of a component of the clone (a UnityEvent listener would
	// still point at the prefab's component after Instantiate).
	public sealed class PrefabButton : MonoBehaviour, IPointerClickHandler
	{
		public Component Target;
		public string Method;

		public void OnPointerClick(PointerEventData eventData)
		{
			Target.SendMessage(Method);
		}
	}

	static partial void WireVideo()
	{
		var contextView = EngineHost.FindByName("GameplayContextView");
		// The popup layer the game's PopupManager shows its popups through (one in the scene).
		if (UnityEngine.Object.FindObjectOfType(GameType("PopupManagerView")) == null)
			SceneView(contextView, "PopupManagerView");
		// The wheel screen's free chest button and the side menu's, each a UI button calling its view.
		UiButton(SceneView(contextView, "NavFreeChestVideoButtonView"), "ButtonClickedHandler", "_button");
		UiButton(SceneView(contextView, "MenuFreeChestVideoButtonView"), "ButtonClickedHandler", null);
	}

	static partial void PrefabsVideo()
	{
		EngineHost.CreatePrefab("Popups/IncentiveChestPopup", go =>
		{
			var view = Complete(go.AddComponent(GameType("FreeChestPopupView")), 0);
			PrefabClick(go, "ClaimButton", view, "ClaimButtonClickedHandler");
		});
		EngineHost.CreatePrefab("Popups/NoFreeChestVideo", go =>
		{
			var view = Complete(go.AddComponent(GameType("NoFreeChestVideoPopupView")), 0);
			PrefabClick(go, "NoFreeChestVideoOkButton", view, "OnCloseClick");
		});
	}

	// A game view on its own object under the context view (its context is found through the parents), filled.
	static Component SceneView(GameObject contextView, string type)
	{
		var go = new GameObject(type);
		go.transform.SetParent(contextView.transform, false);
		return Complete(go.AddComponent(GameType(type)), 0);
	}

	static void UiButton(Component view, string method, string buttonField)
	{
		var button = view.gameObject.AddComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(() => view.SendMessage(method));
		if (buttonField != null)
			Set(view, buttonField, button);
	}

	static void PrefabClick(GameObject popup, string name, Component view, string method)
	{
		var click = Child(popup, name).AddComponent<PrefabButton>();
		click.Target = view;
		click.Method = method;
	}
}
