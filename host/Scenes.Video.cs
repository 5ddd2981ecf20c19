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

	// On the raid's video offer: logs when the player sees it open (the game only sets its animator's flag).
	public sealed class VideoOfferShown : MonoBehaviour
	{
		bool _open;

		void LateUpdate()
		{
			var open = GetComponentInChildren<Animator>().GetBool("IsOpen");
			if (open && !_open)
				Debug.Log("Raid video hint offered: " + name);
			_open = open;
		}
	}

	static partial void WireVideo()
	{
		var contextView = EngineHost.FindByName("GameplayContextView");
		// The popup layer the game's PopupManager shows its popups through (one in the scene).
		if (UnityEngine.Object.FindObjectOfType(GameType("PopupManagerView")) == null)
		{
			// Its prefab list sits on its own object (the filler took the field, named "...Prefabs...", for a prefab).
			var popups = SceneView(contextView, "PopupManagerView");
			var holderType = GameType("PopupPrefabsHolder");
			Set(popups, "_popupPrefabsHolder", popups.GetComponent(holderType) ?? popups.gameObject.AddComponent(holderType));
		}
		// The wheel screen's free chest button and the side menu's, each a UI button calling its view.
		UiButton(SceneView(contextView, "NavFreeChestVideoButtonView"), "ButtonClickedHandler", "_button");
		UiButton(SceneView(contextView, "MenuFreeChestVideoButtonView"), "ButtonClickedHandler", null);
		// The spin bottle (an ITouchable the input's raycast finds) and its offer popup's confirm and close buttons (the game's UIButton).
		var bottle = EngineHost.FindByName("FloatingSpinBottle");
		if (bottle != null && bottle.GetComponent<Collider>() == null)
			bottle.AddComponent<BoxCollider>();
		var offer = EngineHost.FindByName("SpinPromotionPopup")?.GetComponent(GameType("SpinPromotionPopup"));
		if (offer != null && Get(offer, "ConfirmButton") is GameObject confirm)
		{
			confirm.name = "SpinPromotionConfirmButton";
			confirm.AddComponent<BoxCollider>();
			var button = confirm.AddComponent(GameType("UIButton"));
			Set(button, "Target", offer.gameObject);
			Set(button, "MethodName", "OnConfirmButton");
			var close = (GameObject)Get(offer, "CloseButton");
			close.name = "SpinPromotionCloseButton";
			CoreLoopButton(close, offer.gameObject, "CloseClicked");
		}
		// The raid's offer of a video hint (the islands' colliders, which each camera transition sets, are the islands' wiring).
		var actionPopups = EngineHost.FindByName("ActionPopupManager")?.GetComponent(GameType("ActionPopupManager"));
		if (actionPopups != null)
			Set(actionPopups, "_rvStealPopupPrefab", ((GameObject)Resources.Load("Prefabs/RvStealPopup")).GetComponent(GameType("RvStealPopup")));
	}

	static partial void PrefabsVideo()
	{
		EngineHost.CreatePrefab("Popups/IncentiveChestPopup", go =>
		{
			var view = Complete(go.AddComponent(GameType("FreeChestPopupView")), 0);
			PrefabClick(go, "ClaimButton", view, "ClaimButtonClickedHandler");
		});
		EngineHost.CreatePrefab("Prefabs/RvStealPopup", go =>
		{
			var popup = Complete(go.AddComponent(GameType("RvStealPopup")), 0);
			PrefabClick(go, "RvStealVideoButton", popup, "PlayVideo");
			go.AddComponent<VideoOfferShown>();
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
