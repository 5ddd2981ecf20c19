// The islands' part of scene 2 (side menu buttons, the island shop's tiles, the next-island button, the slot machine and its chest), wired as the scene would be.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static partial class GameScenes
{
	// Names the shop's tiles after their row and column ("ShopShips1" … "ShopShips5"), as a player sees them; the
	// game instantiates them without names of their own.
	public sealed class IslandsShopNames : MonoBehaviour
	{
		void LateUpdate()
		{
			if (Get(this.GetComponent(GameType("IslandShop")), "_items") is IDictionary items)
				foreach (DictionaryEntry row in items)
				{
					var tiles = (Component[])row.Value;
					for (var i = 0; i < tiles.Length; i++)
						if (tiles[i] != null)
							tiles[i].name = "Shop" + row.Key + (i + 1);
				}
		}
	}

	// The claim bar is one of the gameplay context's views (its mediator claims): added after the bar has woken (and set up
	// its animator), this moves it under the context, which it then joins in its Start.
	public sealed class IslandsClaimBarContext : MonoBehaviour
	{
		void Awake()
		{
			transform.SetParent(EngineHost.FindByName("GameplayContextView").transform, false);
		}
	}

	// The slot machine's handle: a touch grabs it, then the machine follows the drag (a quick release spins).
	public sealed class IslandsHandleGrip : MonoBehaviour, ITouchable
	{
		public Component Slot;

		public void OnTouch()
		{
			Slot.SendMessage("OnTouchHandle");
		}

		public void OnRelease()
		{
		}
	}

	static partial void WireIslands()
	{
		// The builders' animator states, as the scene names them (the code picks two distinct ones at random).
		foreach (var builders in Object.FindObjectsOfType(GameType("BuildersAnimationNew")))
			Set(builders, "_animationNames", new[] { "Hammer", "Saw", "Carry" });
		// The side menu's buttons (their onClick targets in the scene): the menu tab, then the island view, the shop,
		// my islands and the daily bonus.
		var handlers = (Component)Object.FindObjectOfType(GameType("MainMenuSideMenuButtonHandlers"));
		if (handlers != null)
		{
			foreach (var (button, method) in new[] { ("SideMenuButton", "OnSlideRightSideMenuClick"), ("IslandViewButton", "OnIslandViewButtonClick"),
				("ShopButton", "OnShopButtonClick"), ("MyIslandsButton", "OnMyIslandsButtonClick"), ("DailyBonusButton", "OnDailyBonusButtonClick") })
			{
				if (EngineHost.FindByName(button) == null)
					IslandsButton(handlers.gameObject, button, () => handlers.SendMessage(method));
			}
		}
		var shop = (Component)Object.FindObjectOfType(GameType("IslandShop"));
		if (shop != null)
			shop.gameObject.AddComponent<IslandsShopNames>();
		// The finished island's "next island" button sails on, a part of the finished-island panel, hidden until
		// GUIManager.ShowFinishIsland fades it in; the chest animates its shakes and lid.
		var gui = Object.FindObjectOfType<GUIManager>();
		if (gui != null && gui.NextIslandButton.GetComponent<UnityEngine.UI.Button>() == null)
		{
			gui.NextIslandButton.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(gui.MoveToNextIsland);
			gui.NextIslandButton.transform.SetParent(gui.FinishedIsland.transform, false);
			gui.FinishedIsland.gameObject.SetActive(false);
		}
		var chest = EngineHost.FindByName("TreasureChest");
		if (chest != null && chest.GetComponent<Animation>() == null)
			chest.AddComponent<Animation>();
		// The chest's open clip bursts the broken lock, then its lid's opening shakes the camera (its animation events).
		if (chest != null)
		{
			var open = chest.GetComponent<Animation>()["Chest Open"].clip;
			open.AddEvent(new AnimationEvent { time = 0f, functionName = "DestroyLock" });
			open.AddEvent(new AnimationEvent { time = 0.5f * open.length, functionName = "OnLidOpen" });
		}
		WireIslandObjects();
		WireSlotMachine();
		WireCompletedIslands();
	}

	// My islands: the map's island tiles are tapped; the pirate shop's five worker slots are legacy buttons sending
	// OnPressed to their slot; the claim bar's button claims the gold.
	static void WireCompletedIslands()
	{
		// The last island's "new islands coming soon" popup shows its message.
		if (Get(Object.FindObjectOfType<ActionPopupManager>(), "_finishedIlIslandActionPopupPrefab") is Component finished)
			finished.gameObject.AddComponent<CoreLoopShownText>().Label = "Action popup";
		var popup = Object.FindObjectOfType<GUIManager>()?.IslandMapPopup;
		if (popup == null)
			return;
		if (popup.IslandMap.ItemPrefab.GetComponent<Collider>() == null)
			popup.IslandMap.ItemPrefab.gameObject.AddComponent<BoxCollider>();
		// The map's close button, shown with the map.
		if (EngineHost.FindByName("IslandMapCloseButton") == null)
			IslandsButton(popup.IslandMap.gameObject, "IslandMapCloseButton", popup.OnCloseButtonClick);
		var shop = popup.IslandMap.PirateShop;
		for (var i = shop.Buttons.Count; i < 5; i++)
		{
			var go = Child(shop.gameObject, "PirateShopItem" + (i + 1));
			CoreLoopButton(go, go, "OnPressed");
			shop.Buttons.Add((PirateShopItem)Complete(go.AddComponent<PirateShopItem>(), 1));
		}
		// Its close button, which the shop shows as it opens and hides as it closes.
		var close = Child(shop.gameObject, "PirateShopCloseButton");
		close.AddComponent<BoxCollider>();
		shop.CloseButtons.Add(close.AddComponent<PirateShopCloseButton>());
		close.SetActive(false);
		// What the shop shows after a hire (it closes on the server's answer).
		shop.ItemPurchased += () =>
		{
			var level = (int)Get(shop, "_currentIslandLevel");
			var pirates = IslandCashCollector.Instance.GetPirateAmount(level);
			Debug.Log($"Island {level}: {pirates} of 5 worker pirates, ${IslandCashCollector.Instance.GetIslandDailyGoldRate(level, pirates):N0} a day");
		};
		var bar = popup.ClaimBar;
		if (bar != null && Get(bar, "_claimButton") is UnityEngine.UI.Button claim)
		{
			bar.gameObject.AddComponent<IslandsClaimBarContext>();
			claim.name = "ClaimGoldButton";
			claim.onClick.AddListener(bar.OnClaimButtonPressed);
		}
	}

	// The islands' colliders and shields as the scene has them.
	static void WireIslandObjects()
	{
		foreach (Component island in Object.FindObjectsOfType(GameType("Island")))
		{
			if (island.GetComponent<Collider>() == null)
				island.gameObject.AddComponent<BoxCollider>();
			if (Get(island, "Shield") is Component shield)
				foreach (var part in new[] { "ShieldObject", "Cracks" })
					if (Get(shield, part) is GameObject go && go.GetComponent<Renderer>() == null)
						go.AddComponent<MeshRenderer>();
		}
	}

	// The slot machine: its drums' glows, the handle and three reels; the spin button and the chest are tapped.
	static void WireSlotMachine()
	{
		var slot = (Component)Object.FindObjectOfType(GameType("SlotMachine"));
		if (slot == null)
			return;
		var tween = GameType("ValueToTween");
		foreach (var glow in new[] { "DrumGlow1", "DrumGlow2", "DrumGlow3" })
		{
			if (Get(slot, glow) == null)
			{
				var go = Child(slot.gameObject, glow);
				go.AddComponent(tween);
				Set(slot, glow, go.AddComponent<MeshRenderer>());
			}
		}
		var handle = (GameObject)Get(slot, "Handle");
		if (handle.GetComponent(tween) == null)
			handle.AddComponent(tween);
		if (slot.GetComponent(tween) == null)
			slot.gameObject.AddComponent(tween);
		var wheels = (IList)Get(slot, "Wheels");
		var iconType = GameType("SlotMachine").Assembly.GetType("WheelIconType");
		for (var i = wheels.Count; i < 3; i++)
		{
			var wheel = Child(slot.gameObject, "SlotWheel" + (i + 1)).AddComponent(GameType("SlotMachineWheel"));
			var drum = Child(wheel.gameObject, "Drum");
			drum.AddComponent(tween);
			Set(wheel, "Wheel", drum.transform);
			Set(wheel, "BlurredWheel", Child(wheel.gameObject, "Blurred").AddComponent<MeshRenderer>());
			var icons = (IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(iconType));
			foreach (var icon in System.Enum.GetValues(iconType))
				icons.Add(icon);
			Set(wheel, "Icons", icons);
			wheels.Add(wheel);
		}
		// The camera's slot result clip pauses on the slot (its animation event) until the reels have stopped.
		var camera = (Component)Object.FindObjectOfType(GameType("CameraManager"));
		if (camera != null)
		{
			var animation = camera.GetComponent<Animation>() ?? camera.gameObject.AddComponent<Animation>();
			var clip = animation["Slot Machine Result"].clip;
			clip.length = 0.6f;
			clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "PauseSlotResultAnimation" });
		}
		foreach (var name in new[] { "SlotMachineButton", "TreasureChest", "Lock" })
		{
			var go = EngineHost.FindByName(name);
			if (go != null && go.GetComponent<Collider>() == null)
				go.AddComponent<BoxCollider>();
		}
		// The chest's lock is a rendered, cracking padlock.
		var chestLock = (Component)Object.FindObjectOfType(GameType("Lock"));
		if (chestLock != null)
		{
			if (chestLock.GetComponent<Renderer>() == null)
				chestLock.gameObject.AddComponent<MeshRenderer>();
			if (Get(chestLock, "LockCracksRenderer") == null)
				Set(chestLock, "LockCracksRenderer", Child(chestLock.gameObject, "LockCracks").AddComponent<MeshRenderer>());
		}
		// The development build's debug buttons: three cheat tokens for the slot machine (its own cheat call).
		if (PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.IsDevelopment)
			IslandsButton(slot.gameObject, "SlotCheatButton", () => slot.SendMessage("GetCheatTokens"));
		// The buy-tokens button (shown on the slot screen) buys the slot token pack; the handle is grabbed on touch.
		var gui = (Component)Object.FindObjectOfType(GameType("GUIManager"));
		CoreLoopButton(((Component)Get(gui, "BuySlotTokensButton")).gameObject, gui.gameObject, "OnClickedPurchaseTokensButton");
		handle.name = "SlotMachineHandle";
		if (handle.GetComponent<Collider>() == null)
			handle.AddComponent<BoxCollider>();
		handle.AddComponent<IslandsHandleGrip>().Slot = slot;
		// The star a new build throws is tapped to collect it.
		if (Get(Get(Object.FindObjectOfType(GameType("IslandManager")), "PlayerIsland"), "BuildingAnimation") is Component building && Get(building, "Star") is Component star)
			CoreLoopButton(star.gameObject, star.gameObject, "StarClicked").name = "BuildStar";
	}

	static GameObject IslandsButton(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
	{
		var go = Child(parent, name);
		go.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick);
		return go;
	}

	static partial void PrefabsIslands()
	{
	}
}
