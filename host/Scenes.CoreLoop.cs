// The core loop's part of scene 2 and its prefabs: the wheel's button, attack, raid, prize table and news, wired as the scene would be.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public static partial class GameScenes
{
	// On a popup prefab: logs the text the player reads when it changes (the game only sets it on its labels).
	public sealed class CoreLoopShownText : MonoBehaviour
	{
		public string Label;
		string _shown;

		void LateUpdate()
		{
			var text = string.Join(" ", Array.ConvertAll(GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text)).Trim();
			if (text != _shown && text.Length > 0)
				Debug.Log(Label + ": " + Regex.Replace(text, "<[^>]*>", ""));
			_shown = text;
		}
	}

	static partial void WireCoreLoop()
	{
		var wheel = EngineHost.FindByName("Wheel")?.GetComponent(GameType("Wheel"));
		var gui = EngineHost.FindByName("GUIManager")?.GetComponent(GameType("GUIManager"));
		if (wheel == null || gui == null)
			return;
		// The wheel's button: the player taps "WheelButton"; its click clip calls the spin at its press frame.
		var button = (Component)Get(wheel, "_wheelButton");
		button.name = "WheelButton";
		var click = button.GetComponent<Animation>()["ButtonClick"].clip;
		click.length = 0.3f;
		click.AddEvent(new AnimationEvent { time = 0.1f, functionName = "OnAnimationButtonPress" });
		var effect = (Component)Get(button, "_buttonAutoSpinEffect");
		var hsv = (Component)Get(effect, "_pirateButtonHsv");
		Set(hsv, "_buttonHueRenderer", hsv.gameObject.AddComponent<MeshRenderer>());
		// The wheel's stops: one extra turn eased out over a second, and auto spin's shorter one (not picked at random).
		var stopType = GameType("Wheel").Assembly.GetType("WheelStop");
		var stops = Array.CreateInstance(stopType, 2);
		foreach (var (i, name, angle, speed) in new[] { (0, "Default", 360, 1f), (1, "AutoSpinWheelStop", 180, 0.5f) })
		{
			var stop = Activator.CreateInstance(stopType);
			foreach (var (field, value) in new (string, object)[] { ("Name", name), ("Angle", angle), ("Speed", speed), ("Weight", 1 - i), ("ExcludeFromRandomSelection", i == 1) })
				Set(stop, field, value);
			stops.SetValue(stop, i);
		}
		var container = Get(wheel, "_wheelContainerAnimation");
		Set(container, "_wheelStops", stops);
		Set(container, "_defaultWheelStop", stops.GetValue(0));
		// The won-shield animation (a property's serialized field, which the generic filling leaves out).
		var animations = (Component)UnityEngine.Object.FindObjectOfType(GameType("WheelAnimationManager"));
		var shieldProperty = animations.GetType().GetProperty("Shield");
		if (shieldProperty.GetValue(animations) == null)
			shieldProperty.SetValue(animations, Complete(Child(animations.gameObject, "Shield").AddComponent(shieldProperty.PropertyType), 1));
		// The result slot's glow fades in and out.
		Set(Get(wheel, "WheelSlotGlow"), "GlowEffect", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));

		// The prize table: its board on the wheel screen opens it; its close button; the dev build's cheat buttons, one a slot.
		CoreLoopButton(new GameObject("PaytableButton"), gui.gameObject, "OpenPaytable");
		var paytable = (Component)Get(gui, "PaytablePopup");
		var close = CoreLoopButton(((Component)Get(paytable, "CloseButton")).gameObject, gui.gameObject, "ClosePaytable");
		close.name = "PaytableCloseButton";
		var cheat = (Component)Get(paytable, "_paytableCheat");
		var cheatButtons = (IList)Get(cheat, "CheatButtons");
		for (var slot = 0; slot < 12; slot++)
			cheatButtons.Add(CoreLoopButton(Child(cheat.gameObject, "PaytableCheat" + slot), null, null).gameObject);
		// The side menu's buttons to the wheel and to the news list (their onClick targets in the scene).
		var handlers = (Component)UnityEngine.Object.FindObjectOfType(GameType("MainMenuSideMenuButtonHandlers"));
		if (handlers != null)
			foreach (var (name, method) in new[] { ("SideMenuWheelButton", "OnPlayButtonClick"), ("NewsButton", "OnNewsButtonClick") })
				Child(handlers.gameObject, name).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => handlers.SendMessage(method));
		// The top menu's footer close button (news and attack menus) sits on its close tab, which rides on the scroll.
		var top = EngineHost.FindByName("TopMenu").GetComponent(GameType("TopMenu"));
		var closeTab = (Transform)Get(top, "CloseTab");
		closeTab.SetParent((Transform)Get(top, "Scroll"), false);
		CoreLoopButton(Child(closeTab.gameObject, "TopMenuCloseButton"), top.gameObject, "OnCloseButton");
		// Auto spin's vignette over the screen, shown while auto spin runs: a tap on it stops auto spin.
		var darkBackgrounds = (Component)UnityEngine.Object.FindObjectOfType(GameType("UguiDarkBackgrounds"));
		var vignette = (GameObject)Get(darkBackgrounds, "_autoSpinVignette");
		vignette.name = "AutoSpinVignette";
		vignette.SetActive(false);
		SceneCallOn(vignette, darkBackgrounds, "OnBackgroundClicked");
		CoreLoopAttack();
		CoreLoopRaid();
		// The camera's clips call its handlers (their animation events, at a fraction of the clip): to and from the attack
		// and raid screens, the island view and the slot machine; a clip played reversed meets them from its end.
		var camera = (Component)UnityEngine.Object.FindObjectOfType(GameType("CameraManager"));
		var cameraAnimation = camera.GetComponent<Animation>() ?? camera.gameObject.AddComponent<Animation>();
		foreach (var (clip, at, handler) in new[] {
			("WheelToAttack", 0f, "HideSideMenu"), ("WheelToAttack", 0f, "HideTopRightMenu"), ("WheelToAttack", 0.9f, "BeginAnimateAttackGUI"),
			("WheelToAttack (Return)", 1f, "BeginHideCannon"), ("WheelToAttack (Return)", 0f, "ShowSideMenu"), ("WheelToAttack (Return)", 0f, "ShowTopRightMenu"),
			("WheelToIslandsPoint", 0f, "HideSideMenu"), ("WheelToIslandsPoint", 0f, "HideTopRightMenu"), ("WheelToIslandsPoint", 0f, "HideStealAnimation"),
			("WheelToIslandsPoint", 0.5f, "ShowTalviVoAvatar"), ("WheelToIslandsPoint", 0.9f, "MoveTalviVoAvatar"), ("WheelToIslandsPoint", 0.9f, "ShowTopWoodGUI"),
			("PointToWheel", 0f, "HideTopWoodGUI"), ("PointToWheel", 1f, "ShowSideMenu"), ("PointToWheel", 1f, "ShowTopRightMenu"),
			("WheelToMyIsland", 0.5f, "AnimateWheelVisibility"), ("WheelToMyIsland", 0.9f, "BeginAnimateIslandShop"),
			("MyIslandToWheel", 1f, "BeginAnimateIslandShop"), ("MyIslandToWheel", 0.5f, "AnimateWheelVisibility"),
			("WheelToSlot", 0.5f, "AnimateWheelVisibility"), ("WheelToSlot", 0.5f, "BeginAnimateDailyVisibility"),
			("SlotToWheel", 0.5f, "BeginAnimateDailyVisibility"), ("SlotToWheel", 0.5f, "AnimateWheelVisibility"),
			("MyIslandToSlot", 0.1f, "BeginAnimateIslandShop"), ("MyIslandToSlot", 0.5f, "BeginAnimateDailyVisibility") })
			cameraAnimation[clip].clip.AddEvent(new AnimationEvent { time = at * cameraAnimation[clip].length, functionName = handler });
		// The result popups (attack, raid, news) show their message.
		var popups = (Component)UnityEngine.Object.FindObjectOfType(GameType("ActionPopupManager"));
		foreach (var field in new[] { "_buttonActionPopupPrefab", "_iconActionPopupPrefab" })
			((Component)Get(popups, field)).gameObject.AddComponent<CoreLoopShownText>().Label = "Action popup";
		// The result popup's brag button (offered when the other player is a Facebook friend) posts through the popup manager.
		var brag = (GameObject)Get(Get(popups, "_buttonActionPopupPrefab"), "_bragButton");
		brag.name = "BragButton";
		CoreLoopButton(brag, popups.gameObject, "Brag");
		// Its OK button, in the brag/OK region (the one button when there is nothing to brag), closes it.
		var buttonPopup = (Component)Get(popups, "_buttonActionPopupPrefab");
		var ok = (GameObject)Get(buttonPopup, "_okButton");
		ok.transform.SetParent(((GameObject)Get(buttonPopup, "_noShareGameView")).transform, false);
		ok.name = "ActionPopupOkButton";
		SceneCallOn(ok, buttonPopup, "Close");
		// The cannon's clips call back at their frames: loading lights the fuse, firing puts it out and bangs.
		var cannon = EngineHost.FindByName("CannonAnimations");
		var cannonClips = cannon.GetComponent<Animation>() ?? cannon.AddComponent<Animation>();
		cannonClips["Ball Movement"].clip.AddEvent(new AnimationEvent { time = 0.2f, functionName = "ShowCannonSpark" });
		cannonClips["Fire"].clip.AddEvent(new AnimationEvent { time = 0f, functionName = "HideCannonSpark" });
		cannonClips["Fire"].clip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "ShowCannonBang" });
	}

	// The attack: the five target buttons over the enemy island (each sends its item type); the enemy and raid islands' items.
	static void CoreLoopAttack()
	{
		var buttons = (Component)UnityEngine.Object.FindObjectOfType(GameType("AttackButtons"));
		foreach (var (field, item) in new[] { ("AnimalAttackButton", "Animals"), ("BuildingAttackButton", "Building"), ("NatureAttackButton", "Nature"),
			("ShipAttackButton", "Ships"), ("TreasureAttackButton", "Artifacts") })
		{
			var go = ((Component)Get(buttons, field)).gameObject;
			CoreLoopButton(go, buttons.gameObject, "AttackClicked", item);
			if (go.GetComponent<tk2dSprite>() == null)
				go.AddComponent<tk2dSprite>();
		}
		var islands = (Component)UnityEngine.Object.FindObjectOfType(GameType("IslandManager"));
		CoreLoopIslandItems((Component)Get(islands, "AttackIsland"));
		CoreLoopIslandItems((Component)Get(islands, "PlayerIsland"));
		// The attack menu's revenge list: a row a player who attacked or raided this one ("RevengeTarget0" is the newest).
		var menu = (Component)UnityEngine.Object.FindObjectOfType(GameType("AttackMenu"));
		for (var i = 0; i < 5; i++)
		{
			var index = i;
			Child(menu.gameObject, "RevengeTarget" + i).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => menu.SendMessage("ChooseRevengeTarget", index));
		}
	}

	// The raid: three islands to pick from, each with its numbered button (its index is the island's).
	static void CoreLoopRaid()
	{
		var islands = (Component)UnityEngine.Object.FindObjectOfType(GameType("IslandManager"));
		var gui = (Component)UnityEngine.Object.FindObjectOfType(GameType("GUIManager"));
		var container = (GameObject)Get(islands, "StealIslandContainer");
		var stealIslands = Array.CreateInstance(GameType("Island"), 3);
		var stealButtons = Array.CreateInstance(GameType("StealButton"), 3);
		for (var i = 0; i < 3; i++)
		{
			var island = Complete(Child(container, "StealIsland" + (i + 1)).AddComponent(GameType("Island")), 1);
			Set(island, "Type", Enum.Parse(island.GetType().GetField("Type").FieldType, "StealIsland"));
			CoreLoopIslandItems(island);
			stealIslands.SetValue(island, i);
			var button = Child(gui.gameObject, "StealButton" + (i + 1));
			button.AddComponent<BoxCollider>();
			var steal = button.AddComponent(GameType("StealButton"));
			Set(steal, "IslandIndex", (byte)i);
			stealButtons.SetValue(steal, i);
		}
		Set(islands, "StealIslands", stealIslands);
		Set(gui, "StealButtons", stealButtons);
	}

	// An island's five item places (ships, animals, ...), each with its sprite, unless the island already has them.
	static void CoreLoopIslandItems(Component island)
	{
		var type = GameType("ItemContainerBase");
		if (Array.Exists(island.GetComponentsInChildren<Component>(true), type.IsInstanceOfType))
			return;
		foreach (var item in Enum.GetValues(GameType("Wheel").Assembly.GetType("IslandItemType")))
		{
			var container = Child(island.gameObject, item + "Item").AddComponent(type);
			Set(container, "ItemType", item);
			Set(container, "Sprite", Child(container.gameObject, "Sprite").AddComponent<tk2dSprite>());
		}
	}

	static partial void PrefabsCoreLoop()
	{
		// Auto spin's tutorial popup (Resources Popups/AutoSpinTutorial): its "got it" and close buttons.
		EngineHost.CreatePrefab("Popups/AutoSpinTutorial", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Animator>();
			var view = Complete(go.AddComponent(GameType("AutoSpinTutorialPopupView")), 1);
			Tappable(go, "AutoSpinGotItButton", view, "GotItButtonClicked");
			Tappable(go, "AutoSpinTutorialCloseButton", view, "OnClosePopupButtonClick");
		});
	}

	// A legacy button (the game's UIButton) the input's raycast finds: on release it sends method(parameter) to target.
	static Component CoreLoopButton(GameObject go, GameObject target, string method, string parameter = null)
	{
		if (go.GetComponent<Collider>() == null)
			go.AddComponent<BoxCollider>();
		var type = GameType("UIButton");
		var button = go.GetComponent(type) ?? go.AddComponent(type);
		Set(button, "Target", target);
		Set(button, "MethodName", method);
		Set(button, "MethodParameter", parameter);
		return button;
	}
}
