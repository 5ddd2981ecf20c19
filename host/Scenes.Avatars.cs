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
		public bool NameAfterAvatar;

		void Start()
		{
			if (NameAfterAvatar)
				name = "AvatarIcon " + Target.GetType().GetProperty("DisplayedAvatarId").GetValue(Target);
		}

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
		// The pirate character an avatar's asset bundle holds (the bundle stand-in reads assets by name).
		EngineHost.CreatePrefab("pirate_avatar_prefab", null);
		EngineHost.CreatePrefab("Prefabs/PlayerPirateCharacterBucket", go =>
		{
			go.AddComponent<Animator>();
			Complete(go.AddComponent(GameType("PlayerPirateCharacterBucketController")), 1);
		});
		// One avatar icon of the My Pirates page; the clone takes its avatar's id as its name, so a tap can name it.
		EngineHost.CreatePrefab("Prefabs/PirateAvatarSelectableIcon", go =>
		{
			go.AddComponent<RectTransform>();
			var icon = Complete(go.AddComponent(GameType("PirateAvatarSelectableIcon")), 1);
			((Component)Get(icon, "_iconImage")).gameObject.AddComponent<RectTransform>();
			go.AddComponent<UnityEngine.UI.Button>();
			var click = go.AddComponent<AvatarsClick>();
			click.Target = icon;
			click.Method = "OnIconClicked";
			click.NameAfterAvatar = true;
		});
		// The avatar popups PopupManager instantiates (the scene holds them as prefabs, not as live objects).
		foreach (var popup in new[] { "NewAvatarPopup", "DuplicateAvatarPopup", "FirstTimeAvatarPopup" })
		{
			EngineHost.CreatePrefab("Prefabs/" + popup, go =>
			{
				var view = Complete(go.AddComponent(GameType(popup)), 1);
				if (popup == "NewAvatarPopup")
				{
					AvatarsButton(go, "UseNowButton", view, "ButtonGuiUseNow");
					AvatarsButton(go, "NewAvatarBackButton", view, "ButtonGuiBack");
				}
				else
					AvatarsButton(go, popup + "Button", view, popup == "DuplicateAvatarPopup" ? "ButtonGuiClose" : "ButtonGuiClaim");
			});
		}
		// The first-time name popup: the name field a player types into, the save and skip buttons.
		EngineHost.CreatePrefab("Popups/AvatarEnterName", go =>
		{
			var view = Complete(go.AddComponent(GameType("AvatarEnterNamePopupView")), 1);
			((Component)Get(Get(view, "_enterPirateName"), "_inputField")).name = "PirateNameField";
			foreach (var button in new[] { "Save", "Skip" })
			{
				var click = ((Component)Get(view, "_" + button.ToLower() + "Button")).gameObject.AddComponent<AvatarsClick>();
				click.name = button + "NameButton";
				click.Target = view;
				click.Method = button + "ButtonClickHandler";
			}
		});
		// The statistics and credits popups (Resources Popups/<name>).
		EngineHost.CreatePrefab("Popups/Statistics", go =>
		{
			var view = Complete(go.AddComponent(GameType("StatisticsPopupView")), 1);
			AvatarsButton(go, "StatisticsCloseButton", view, "OnCloseClick");
		});
		EngineHost.CreatePrefab("Popups/Credits", go =>
		{
			go.AddComponent<Animator>();
			var view = Complete(go.AddComponent(GameType("CreditsPopupView")), 1);
			AvatarsButton(go, "CreditsStudioLinkButton", view, "OnJaldeLiaLinkClick");
			AvatarsButton(go, "CreditsSecretKeyButton", view, "OnPlayerSecretKeyClick");
			AvatarsButton(go, "CreditsCloseButton", view, "OnCloseClick");
		});
		// The back button's "leave the game?" popup.
		EngineHost.CreatePrefab("Popups/ExitApplication", go =>
		{
			go.AddComponent<Animator>();
			var view = Complete(go.AddComponent(GameType("ExitApplicationPopupView")), 1);
			AvatarsButton(go, "ExitPlayButton", view, "OnPlayClick");
			AvatarsButton(go, "ExitButton", view, "OnExitClick");
			AvatarsButton(go, "ExitCloseButton", view, "OnCloseClick");
		});
	}

	// The side menu: its tab, the My Pirates page (avatar icons by category, the chest banner) and the settings page.
	static void WireSideMenu()
	{
		var menu = (Component)Object.FindObjectOfType(GameType("MainMenuController"));
		if (menu == null)
			return;
		var handlers = (Component)Object.FindObjectOfType(GameType("MainMenuSideMenuButtonHandlers")) ?? menu.gameObject.AddComponent(GameType("MainMenuSideMenuButtonHandlers"));
		Set(handlers, "_mainMenuController", menu);
		AvatarsButton(menu.gameObject, "SideMenuButton", handlers, "OnSlideRightSideMenuClick");
		AvatarsButton(menu.gameObject, "MyPiratesButton", handlers, "OnMyPiratesButtonClick");
		AvatarsButton(menu.gameObject, "MyPiratesBanner", handlers, "OnMyPiratesBannerClick");
		AvatarsButton(menu.gameObject, "SettingsButton", handlers, "OnSettingsButtonClick");
		AvatarsButton(menu.gameObject, "SecondPageBackButton", menu, "ReturnToSideMenuFromSecondPage");

		var second = (Component)Get(menu, "_secondPageController");
		var page = (Component)Get(second, "_myPirateAvatarsPage");
		page.gameObject.name = "MyPiratesPage";
		var displayer = (Component)Get(page, "_pirateAvatarsInventoryDisplayer");
		Complete(displayer, 0);
		var categoryType = GameType("PirateAvatarCategoryDisplayer");
		var categories = new[] { "Special", "Legendary", "Rare", "Common" };
		var array = System.Array.CreateInstance(categoryType, categories.Length);
		for (var i = 0; i < categories.Length; i++)
		{
			var go = Child(displayer.gameObject, categories[i] + "Avatars");
			go.AddComponent<RectTransform>();
			var category = go.AddComponent(categoryType);
			Set(category, "_pirateAvatarCategory", System.Enum.Parse(FindField(categoryType, "_pirateAvatarCategory").FieldType, categories[i]));
			Set(category, "_pirateAvatarIconPrefab", Resources.Load("Prefabs/PirateAvatarSelectableIcon"));
			Set(category, "_categoryDisplayerRootGameObject", go);
			array.SetValue(category, i);
		}
		Set(displayer, "_categoryDisplayers", array);
		var banner = (Component)Get(page, "_moreAvatarsBanner");
		Complete(banner, 0);
		var sequence = (Component)Get(banner, "_avatarReceivedSequenceManager");
		if (sequence != null)
			Complete(sequence, 0);
		foreach (var image in new[] { "_buttonImage", "_backgroundImage", "_bannerImage" })
			((Component)Get(banner, image)).gameObject.AddComponent<RectTransform>();
		var buy = (Component)Get(banner, "_button");
		buy.gameObject.name = "BuyChestButton";
		buy.gameObject.AddComponent<AvatarsClick>().Target = banner;
		buy.gameObject.GetComponent<AvatarsClick>().Method = "OnBuyChestButtonGUI";
		AvatarsButton(page.gameObject, "StatisticsButton", (Component)Object.FindObjectOfType(GameType("GUIManager")), "ShowStatistics");
		AvatarsButton(page.gameObject, "EnterNameButton", (Component)Object.FindObjectOfType(GameType("GUIManager")), "ShowAvatarEnterNamePopup");

		var settings = (Component)Get(second, "_settingsPage");
		settings.gameObject.name = "SettingsPage";
		Complete(settings, 0);
		Set(settings, "_mainMenuController", menu);
		AvatarsButton(settings.gameObject, "SwitchLanguageButton", settings, "OnSwitchLanguageClick");
		AvatarsButton(settings.gameObject, "CreditsButton", settings, "OnCreditsButtonClick");
		AvatarsButton(settings.gameObject, "SupportButton", settings, "OnSupportButtonClick");
		AvatarsButton(settings.gameObject, "GameServicesButton", settings, "OnGameServicesClick");
		var notifications = Complete(Child(settings.gameObject, "Notifications").AddComponent(GameType("NotificationsGuiController")), 0);
		var push = (Toggle)Get(notifications, "_attackStealNotificationsToggle");
		push.gameObject.name = "PushToggle";
		push.onValueChanged.AddListener(on => notifications.GetType().GetMethod("OnAttackStealToggle").Invoke(notifications, new object[] { on }));
		var local = (Toggle)Get(notifications, "_generalNotificationsToggle");
		local.gameObject.name = "LocalNotificationsToggle";
		local.onValueChanged.AddListener(on => notifications.SendMessage("OnGeneralNotificationsToggle", on));
		// Auto spin's switch and its info button beside it, help, back, and the sound buttons and sliders (a tap on a slider releases it).
		var autoSpin = Complete(Child(settings.gameObject, "AutoSpin").AddComponent(GameType("AutoSpinGuiController")), 0);
		var autoSpinSwitch = (PirateKings.UGUi.ToggleOnOff)Get(autoSpin, "_autoSpinToggleButton");
		autoSpinSwitch.name = "AutoSpinSwitch";
		autoSpinSwitch.onValueChanged.AddListener(on => autoSpin.SendMessage("OnSwitchToggle", on));
		AvatarsButton(autoSpin.gameObject, "AutoSpinInfoButton", autoSpin, "ShowAutoSpinInfo");
		// The fan-page button of the Facebook-connected part (hidden until the page shows that part, for a connected player).
		var connected = (GameObject)Get(settings, "_fbConnectedContainer");
		connected.SetActive(false);
		var like = (GameObject)Get(settings, "_likeButton");
		like.name = "FacebookLikeButton";
		like.transform.SetParent(connected.transform, false);
		SceneCallOn(like, settings, "OnFacebookLike");
		AvatarsButton(settings.gameObject, "HelpButton", settings, "OnHelpButtonClick");
		AvatarsButton(settings.gameObject, "SettingsBackButton", settings, "OnSettingsPageBackButtonClick");
		var sound = Complete(Child(settings.gameObject, "Sound").AddComponent(GameType("MainMenuSoundController")), 0);
		foreach (var (kind, changed) in new[] { ("Music", "OnMusicVolumeSliderValueChanged"), ("Effects", "OnEfectsVolumeSliderValueChanged") })
		{
			var button = (UnityEngine.UI.Button)Get(sound, "_" + kind.ToLower() + "Button");
			button.name = kind + "Button";
			button.onClick.AddListener(() => sound.SendMessage("On" + kind + "ButtonClicked"));
			var slider = (Slider)Get(sound, "_" + kind.ToLower() + "VolumeSlider");
			slider.name = kind + "Slider";
			slider.onValueChanged.AddListener(value => sound.SendMessage(changed, value));
			SceneCallOn(slider.gameObject, sound, "On" + kind + "SliderReleased");
		}
	}

	static partial void WireAvatars()
	{
		// PopupManager's popup fields are prefabs; the generic filling made live placeholders of them.
		var popupManager = (Component)Object.FindObjectOfType(GameType("PopupManager"));
		if (popupManager != null)
		{
			foreach (var field in new[] { "_newAvatarPopupPrefab", "_duplicateAvatarPopupPrefab", "_firstTimeAvatarPopup" })
			{
				if (Get(popupManager, field) is Component placeholder && placeholder != null)
					Object.DestroyImmediate(placeholder.gameObject);
				var type = FindField(popupManager.GetType(), field).FieldType;
				Set(popupManager, field, ((GameObject)Resources.Load("Prefabs/" + type.Name)).GetComponent(type));
			}
		}
		WireSideMenu();
		// The rating popup inside the message popup: five star buttons, the support (3 stars or fewer) and store (4 or 5) buttons.
		if (Object.FindObjectOfType(GameType("GUIManager")) is Component gui && Get(gui, "MessagePopup") is Component message && message != null)
		{
			var rating = (Component)Get(message, "_ratingPopup");
			Set(message, "RatingPopup", rating.gameObject);
			var stars = (Component)Get(rating, "_ratingStars");
			var buttons = new UnityEngine.UI.Button[5];
			for (var i = 0; i < 5; i++)
				buttons[i] = (UnityEngine.UI.Button)Complete(Child(stars.gameObject, "RatingStar" + (i + 1)).AddComponent<UnityEngine.UI.Button>(), 0);
			Set(stars, "_stars", buttons);
			AvatarsButton((GameObject)Get(rating, "BadRatingScreen"), "RatingSupportButton", rating, "Support");
			AvatarsButton((GameObject)Get(rating, "GoodRatingScreen"), "RatingStoreButton", rating, "AppStore");
			// Its close button closes the message popup that holds it, as the popup's own close does.
			var close = (GameObject)Get(rating, "_closePopupButton");
			close.name = "RatingCloseButton";
			CoreLoopButton(close, message.gameObject, "CloseClicked");
		}
		// The player's pirate in its bucket beside the wheel: it sends the avatar chosen on the My Pirates page when the menu closes.
		if (Object.FindObjectOfType(GameType("PlayerPirateCharacterBucketAppearanceController")) == null)
		{
			var bucket = new GameObject("PlayerPirateCharacterBucketAppearanceController").AddComponent(GameType("PlayerPirateCharacterBucketAppearanceController"));
			Complete(bucket, 0);
			Set(bucket, "_characterBucketPrefab", Resources.Load("Prefabs/PlayerPirateCharacterBucket"));
		}
		foreach (var canvas in new[] { "FX UI Canvas", "UI Canvas" })
			if (GameObject.Find(canvas) == null)
				new GameObject(canvas).AddComponent<Canvas>();
		// The bought avatar's chest opens on a tap (else after its timeout).
		if (Object.FindObjectOfType(GameType("AvatarBoughtSequence")) is Component chest)
			AvatarsButton(chest.gameObject, "AvatarChest", chest, "OnChestClicked");
	}
}
