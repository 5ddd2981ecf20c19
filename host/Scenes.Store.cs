// The store's part of scene 2 (premium store, out-of-spins funnel, power-ups, promotions, promo codes), wired as the scene would be.
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.Store;
using PirateKings.Framework;
using UnityEngine;

public static partial class GameScenes
{
	static partial void WireStore()
	{
		var gui = Object.FindObjectOfType<GUIManager>();
		// The top bar's store button: its persistent call opens the store the server names (upper_btn_store_type).
		Tappable("TopBarStoreButton", () => gui.PremiumStoreToShowOnOpen("TopBar"));
		// A store pack is its own button (the prefab's button is on its root), so a tap on the pack buys it.
		// The wood bar sits under the gameplay context view, so the panels it hosts reach that context; the store
		// prefab is saved inactive, so its view wakes (and is mediated) once the bar has parented it.
		var bar = Object.FindObjectOfType<TopWoodBarView>();
		var contextView = Object.FindObjectOfType<GameplayContextView>();
		if (bar == null || contextView == null)
			return;
		bar.transform.SetParent(contextView.transform, false);
		if (Get(bar, "_premiumStorePrefab") is PremiumStoreView store)
		{
			store.gameObject.SetActive(false);
			if (Get(store, "_storeItemPrefab") is PremiumStoreItemNew item)
				Set(item, "_button", item.GetComponent<UnityEngine.UI.Button>() ?? item.gameObject.AddComponent<UnityEngine.UI.Button>());
		}
	}

	// A scene UI button whose onClick calls the given target.
	static UnityEngine.UI.Button Tappable(string name, UnityEngine.Events.UnityAction onClick, GameObject parent = null)
	{
		var go = parent == null ? new GameObject(name) : Child(parent, name);
		var button = go.AddComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(onClick);
		return button;
	}
}
