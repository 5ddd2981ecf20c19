// The social part of scene 2 (Facebook connect, invites, maties, gifts, leaderboard, sharing), wired as the scene would be.
using System;
using System.Linq;
using System.Reflection;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScenes
{
	// A button's persistent call as the scene sets it: a tap calls Method (with Argument when it takes one) on Target.
	// Unlike run-time listeners it is kept by Instantiate, so list items and popups made from prefabs keep their buttons.
	public class SceneCall : MonoBehaviour, IPointerClickHandler
	{
		public Component Target;
		public string Method;
		public int Argument;

		public void OnPointerClick(PointerEventData data)
		{
			var selectable = GetComponent<Selectable>();
			if (Target == null || selectable != null && !selectable.IsInteractable())
				return;
			var method = Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(m => m.Name == Method);
			try
			{
				method.Invoke(Target, method.GetParameters().Length == 0 ? null : new object[] { Argument });
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	static GameObject Tappable(GameObject parent, string name, Component target, string method, int argument = 0)
	{
		var go = parent == null ? new GameObject(name) : Child(parent, name);
		SceneCallOn(go, target, method, argument);
		return go;
	}

	// A scene object's own click event: a tap on go calls target.method.
	static void SceneCallOn(GameObject go, Component target, string method, int argument = 0)
	{
		var call = go.AddComponent<SceneCall>();
		call.Target = target;
		call.Method = method;
		call.Argument = argument;
	}

	// An input field's value-changed event as the scene sets it (kept by Instantiate): the typed text goes to Target's Method.
	public class SceneTextCall : MonoBehaviour
	{
		public Component Target;
		public string Method;

		void Awake()
		{
			GetComponent<InputField>().onValueChanged.AddListener(text => Target.SendMessage(Method, text));
		}
	}

	// A prefab holding the named game component (plus an Animator for wood bar contents), filled as a scene asset would be.
	static Component SocialPrefab(string path, string type, Action<Component> wire = null)
	{
		Component view = null;
		EngineHost.CreatePrefab("Social/" + path, go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Animator>();
			view = go.AddComponent(GameType(type));
			wire?.Invoke(view);
			Complete(view, 0);
		});
		return view;
	}

	static Component _leaderboardPrefab, _friendsConnectPrefab, _giftsPrefab;

	static partial void PrefabsSocial()
	{
		PrefabsFourthShieldAndDisconnect();
		// Maties: the friends list (a delete button a row) and the requests list (Aye/Nay a row).
		var matey = SocialPrefab("MyMatiesListItem", "MyMatiesListItemView", v => Tappable(v.gameObject, "RemoveMateyButton", v, "OnDeleteBtn"));
		var myMaties = SocialPrefab("MyMaties", "MyMatiesView", v =>
		{
			var list = Child(v.gameObject, "MyMatiesList").AddComponent(GameType("MyMatiesListView"));
			Set(list, "_itemPrefab", matey);
			Set(v, "_myMatiesListView", list);
			Tappable(v.gameObject, "AddMatiesButton", v, "OnAddNewBtn");
			// The search field: typing filters the list.
			var search = Child(v.gameObject, "MatiesSearchField").AddComponent<InputField>();
			Set(v, "_inputField", search);
			var call = search.gameObject.AddComponent<SceneTextCall>();
			call.Target = v;
			call.Method = "OnSearchFriendsTextChange";
		});
		var request = SocialPrefab("MatiesRequestsItem", "MatiesRequestsItemView", v =>
		{
			// Under the row's normal state, which an answer hides.
			var normal = Child(v.gameObject, "_normalState");
			Set(v, "_normalState", normal);
			Tappable(normal, "AyeButton", v, "OnAyeButton");
			Tappable(normal, "NayButton", v, "OnNayButton");
		});
		var requests = SocialPrefab("MatiesRequests", "MatiesRequestsView", v =>
		{
			var list = Child(v.gameObject, "MatiesRequestsList").AddComponent(GameType("MatiesRequestsListView"));
			Set(list, "_itemPrefab", request);
			Set(v, "_matiesRequestsListView", list);
			Tappable(v.gameObject, "InviteMoreMatiesButton", v, "InviteMoreButtonHandler");
		});
		_friendsConnectPrefab = SocialPrefab("FriendsConnect", "FriendsConnectView", v =>
		{
			Set(v, "_leftPrefab", myMaties.gameObject);
			Set(v, "_rightPrefab", requests.gameObject);
		});

		// Gifts: choose a gift box, the maties, send; claim rows with a claim button.
		var send = SocialPrefab("SendGifts", "SendGiftsView", v =>
		{
			for (var i = 0; i < 3; i++)
				Tappable(v.gameObject, "GiftBox" + i, v, "OnGiftClicked", i);
			Tappable(v.gameObject, "SelectAllMatiesButton", v, "OnSelectAllClicked");
			Tappable(v.gameObject, "SendGiftsButton", v, "OnSendClicked");
		});
		var giftRow = SocialPrefab("GiftForClaim", "GiftForClaimView", v =>
		{
			var button = Tappable(v.gameObject, "ClaimGiftButton", v, "OnClaimButton");
			Set(v, "_claimButton", button.AddComponent<UnityEngine.UI.Button>());
		});
		var claim = SocialPrefab("ClaimGifts", "ClaimGiftsView", v => Set(v, "_giftForClaimItemPrefab", giftRow.gameObject));
		_giftsPrefab = SocialPrefab("Gifts", "GiftsView", v =>
		{
			Set(v, "_leftPrefab", send.gameObject);
			Set(v, "_rightPrefab", claim.gameObject);
		});

		// Leaderboard: the friends and global boards, each with its list of rows.
		var board = SocialPrefab("LeaderboardBoard", "AddMatiesView", v => Child(v.gameObject, "LeaderboardList").AddComponent<LeaderboardRows>());
		_leaderboardPrefab = SocialPrefab("Leaderboard", "LeaderboardView", v =>
		{
			Set(v, "_leftPrefab", board.gameObject);
			Set(v, "_rightPrefab", board.gameObject);
			// Its add-maties offer, shown while the player has no maties.
			var addMaties = Child(v.gameObject, "AddMaties").AddComponent(GameType("AddMatiesView"));
			Set(v, "_addMatiesObject", addMaties.gameObject);
			Tappable(addMaties.gameObject, "LeaderboardAddMatiesButton", addMaties, "AddMatiesButtonClicked");
			Tappable(v.gameObject, "LeaderboardCloseButton", v, "OnCloseButton");
		});

		// The invite maties popup (Resources Popups/<name>): share my code, type a matey's code, invite Facebook friends.
		EngineHost.CreatePrefab("Popups/InviteMaties", go =>
		{
			var view = go.AddComponent(GameType("InviteMatiesPopupView"));
			var insert = Child(go, "InsertFriendCode").AddComponent(GameType("InsertFriendCodePopupView"));
			Set(insert, "_codeInputField", Child(insert.gameObject, "FriendCodeInput").AddComponent<InputField>());
			Set(insert, "_sendRequestButton", Tappable(insert.gameObject, "SendFriendRequestButton", insert, "OnSendRequestButton").AddComponent<UnityEngine.UI.Button>());
			Tappable(insert.gameObject, "SearchCodeButton", insert, "OnSearchButton");
			Tappable(insert.gameObject, "InsertFriendCodeCloseButton", insert, "OnCloseButton");
			Set(view, "_insertFriendCodeView", insert);
			Set(view, "_facebookInviteButton", Tappable(go, "FacebookInviteButton", view, "OnFacebookInviteButton"));
			Tappable(go, "ShareCodeButton", view, "OnShareCodeButton");
			Tappable(go, "InsertCodeButton", view, "OnInsertCodeButton");
			Tappable(go, "CloseInviteMatiesButton", view, "OnCloseButton");
			Complete(insert, 0);
			Complete(view, 0);
		});
	}

	static partial void WireSocial()
	{
		var contextView = UnityEngine.Object.FindObjectOfType(GameType("GameplayContextView"));
		var context = ((Component)contextView).gameObject;
		WireFourthShieldAndDisconnect(context);

		// The popup layer the game's popup manager opens popups under.
		if (UnityEngine.Object.FindObjectOfType(GameType("PopupManagerView")) == null)
		{
			// Its prefab list sits on its own object (the filler took the field, named "...Prefabs...", for a prefab).
			var popups = Complete(Child(context, "PopupManagerView").AddComponent(GameType("PopupManagerView")), 0);
			var holder = GameType("PopupPrefabsHolder");
			Set(popups, "_popupPrefabsHolder", popups.GetComponent(holder) ?? popups.gameObject.AddComponent(holder));
			// Its dark backgrounds behind the popups (the popup layer's and the FX layer's), each shown only with its popup; a tap on
			// one tells the popup manager (BackgroundClickedSignal).
			foreach (var (layer, prefix) in new[] { ("_backgrounds", ""), ("_fxBackgrounds", "Fx") })
			{
				var backgrounds = (Component)Get(popups, layer);
				foreach (var kind in new[] { "Popup", "Black", "HalfBlack", "Transparent", "PromoPopup" })
				{
					var background = (GameObject)Get(backgrounds, "_" + char.ToLowerInvariant(kind[0]) + kind.Substring(1) + "Background");
					background.name = prefix + kind + "Background";
					background.SetActive(false);
					SceneCallOn(background, backgrounds, "OnBackgroundClicked");
				}
			}
		}

		// The top wood bar hosts its panels under the context view, so their views reach the gameplay context.
		var woodBar = (Component)UnityEngine.Object.FindObjectOfType(GameType("TopWoodBarView"));
		if (woodBar.transform.parent == null)
			woodBar.transform.SetParent(context.transform, false);
		Set(woodBar, "_leaderboardPrefab", _leaderboardPrefab);
		Set(woodBar, "_giftsPrefab", _giftsPrefab);
		Set(woodBar, "_friendsConnectPrefab", _friendsConnectPrefab);
		WoodBarToggles(woodBar);
		// One ribbon icon for each ribbon state (the bar looks its sprite up by state).
		var settingType = GameAssembly.GetType("PirateKings.Assets.Scripts.GUI.TopWoodBar.TopWoodBarRibbonIconSetting");
		var states = Enum.GetValues(GameAssembly.GetType("PirateKings.Assets.Scripts.GUI.TopWoodBar.TopWoodBarRibbonState"));
		if (((Array)Get(woodBar, "_ribbonIconSettings")).Length == 0)
		{
			var icons = Array.CreateInstance(settingType, states.Length);
			for (var i = 0; i < states.Length; i++)
			{
				var setting = Activator.CreateInstance(settingType);
				Set(setting, "RibbonState", states.GetValue(i));
				Set(setting, "Icon", Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero));
				icons.SetValue(setting, i);
			}
			Set(woodBar, "_ribbonIconSettings", icons);
		}
		Tappable(woodBar.gameObject, "WoodBarRibbonButton", woodBar, "OnRibbonClicked");

		// The side menu's buttons and the settings page's Facebook button.
		var menu = (Component)UnityEngine.Object.FindObjectOfType(GameType("MainMenuController"));
		var handlers = (Component)UnityEngine.Object.FindObjectOfType(GameType("MainMenuSideMenuButtonHandlers"));
		if (handlers == null)
		{
			handlers = menu.gameObject.AddComponent(GameType("MainMenuSideMenuButtonHandlers"));
			Set(handlers, "_mainMenuController", menu);
		}
		if (EngineHost.FindByName("SideMenuButton") == null)
			Tappable(null, "SideMenuButton", handlers, "OnSlideRightSideMenuClick");
		Tappable(null, "InviteMatiesButton", handlers, "OnInviteFriendsButtonClick");
		Tappable(null, "LeaderboardsButton", handlers, "OnLeaderboardsButtonClick");
		// The share button's region goes when the server turns sharing off.
		var shareRegion = new GameObject("ShareGameRegion");
		Tappable(shareRegion, "ShareGameButton", handlers, "OnShareGameClick");
		shareRegion.AddComponent(GameType("ShareGameRegionVisibilityController"));
		var settings = (Component)UnityEngine.Object.FindObjectOfType(GameType("MainMenuSettingsPage")) ?? Complete(menu.gameObject.AddComponent(GameType("MainMenuSettingsPage")), 0);
		Tappable(null, "FacebookConnectButton", settings, "ConnectToFacebook");

		// The main screen's maties and gifts indicators, and the remove-matey popup that waits for a delete.
		Tappable(null, "FriendsConnectorIndicator", Complete(Child(context, "FriendsConnectorIndicatorView").AddComponent(GameType("FriendsConnectorIndicatorView")), 0), "HandleIndicatorClicked");
		Tappable(null, "GiftingIndicator", Complete(Child(context, "GiftingIndicatorView").AddComponent(GameType("GiftingIndicatorView")), 0), "HandleIndicatorClicked");
		var remove = Complete(Child(context, "RemoveFriendPopupView").AddComponent(GameType("RemoveFriendPopupView")), 0);
		Tappable(remove.gameObject, "RemoveMateyYesButton", remove, "OnYesButton");
		Tappable(remove.gameObject, "RemoveMateyCancelButton", remove, "OnCancelButton");

		// Facebook invites: the popup's send and close buttons, under its root (closed at first).
		var invite = (Component)UnityEngine.Object.FindObjectOfType(GameType("InvitePopup"));
		var inviteRoot = (GameObject)Get(invite, "_root");
		inviteRoot.SetActive(false);
		Tappable(inviteRoot, "SendInvitesButton", invite, "SendInvites");
		// Its friends' rows, under its root (hidden with it), each named after its friend: a tap marks or unmarks the friend.
		((Transform)Get(invite, "_listContainer")).SetParent(inviteRoot.transform, false);
		var inviteRow = (Component)Get(UnityEngine.Object.FindObjectOfType(GameType("GUIManager")), "InviteListPrefab");
		if (inviteRow.GetComponent<Collider>() == null)
			inviteRow.gameObject.AddComponent<BoxCollider>();
		inviteRow.gameObject.AddComponent<InviteRowName>();
		// The funnel's Facebook connect popup: its connect button and the friends-permission screen's button.
		var connect = (Component)Get(UnityEngine.Object.FindObjectOfType(GameType("GUIManager")), "FacebookConnectPopup");
		Tappable((GameObject)Get(connect, "FacebookButton"), "FacebookConnectPopupButton", connect, "ConnectClicked");
		Tappable((GameObject)Get(connect, "ProvideFriendsPermissionScreen"), "FriendsPermissionButton", connect, "AskForFriendsPermissionClicked");
		// The attack and raid result popup's share region: its share button.
		var actionPopup = (Component)Get(UnityEngine.Object.FindObjectOfType(GameType("ActionPopupManager")), "_buttonActionPopupPrefab");
		var shareButton = (Component)Get(actionPopup, "_shareGameButton");
		shareButton.transform.SetParent(((GameObject)Get(actionPopup, "_shareGameView")).transform, false);
		shareButton.name = "ShareGameActionButton";
		SceneCallOn(shareButton.gameObject, actionPopup, "OnShareGameButtonClick");
	}

	// A leaderboard list: a row for each pirate the board shows (LeaderboardItem<index>), a tap calling the view's OnItemClicked(index).
	public class LeaderboardRows : MonoBehaviour
	{
		readonly System.Collections.Generic.List<GameObject> _rows = new System.Collections.Generic.List<GameObject>();

		void Update()
		{
			var view = GetComponentInParent<PirateKings.Assets.Scripts.Framework.Views.Leaderboard.LeaderboardView>();
			var shown = view == null ? 0 : view.ShownPlayers.Length;
			for (var i = _rows.Count; i < shown; i++)
				_rows.Add(Tappable(gameObject, "LeaderboardItem" + i, view, "OnItemClicked", i));
			for (; _rows.Count > shown; _rows.RemoveAt(shown))
				Destroy(_rows[shown]);
		}
	}

	// An invite row takes its friend's name once filled: "InviteFriend NAME".
	public class InviteRowName : MonoBehaviour
	{
		void Start()
		{
			name = "InviteFriend " + GetComponent<InviteItem>().FBUser.Name;
		}
	}

	// The wood bar's two toggles in one group; turning one on reports the bar's button click, as their scene listeners do.
	static void WoodBarToggles(Component woodBar)
	{
		var group = Child(woodBar.gameObject, "WoodBarToggles").AddComponent<ToggleGroup>();
		var click = woodBar.GetType().GetMethod("OnTopWoodBarButtonClick");
		foreach (var side in new[] { "Left", "Right" })
		{
			var toggle = Get(woodBar, "_" + side.ToLowerInvariant() + "Button") as Toggle;
			toggle.gameObject.name = "WoodBar" + side + "Button";
			toggle.group = group;
			toggle.onValueChanged.AddListener(on =>
			{
				if (on)
					click.Invoke(woodBar, null);
			});
		}
	}

	// The send-a-shield popup (Resources Popups/SendFourthShield): a row a matey, a name filter, send and close; with no maties, the invite.
	// The Facebook disconnect popup (Popups/FacebookDisconnect): disconnect and cancel.
	static void PrefabsFourthShieldAndDisconnect()
	{
		var matey = SocialPrefab("SendShieldFriendItem", "SendShieldFriendItemView", v => Tappable(v.gameObject, "ShieldMateyButton", v, "OnItemClicked"));
		EngineHost.CreatePrefab("Popups/SendFourthShield", go =>
		{
			var view = go.AddComponent(GameType("SendShieldToFriendView"));
			var friends = Child(go, "ShieldMateys");
			var list = Child(friends, "SendShieldFriendsList").AddComponent(GameType("SendShieldFriendsList"));
			Set(list, "_itemPrefab", matey);
			Set(view, "_friendsList", list);
			Set(view, "_friendsListObject", friends);
			Set(view, "_sendButton", Tappable(friends, "SendShieldButton", view, "OnSendButton").AddComponent<UnityEngine.UI.Button>());
			var filter = Child(friends, "ShieldMateyFilter");
			filter.AddComponent<InputField>();
			var typed = filter.AddComponent<SceneTextCall>();
			typed.Target = view;
			typed.Method = "OnFilterChanged";
			var noFriends = Complete(Child(go, "ShieldNoMaties").AddComponent(GameType("FacebookNoFriendsFourthShield")), 0);
			Set(view, "_addMatiesObject", noFriends.gameObject);
			Set(view, "_noFriends", noFriends);
			Tappable(noFriends.gameObject, "ShieldInviteMatiesButton", noFriends, "InviteButtonClick");
			Tappable(go, "SendShieldCloseButton", view, "OnCloseButton");
			Complete(view, 0);
		});
		EngineHost.CreatePrefab("Popups/FacebookDisconnect", go =>
		{
			var view = go.AddComponent(GameType("FacebookDisconnectPopupView"));
			Tappable(go, "DisconnectButton", view, "DisconnectButtonClicked");
			Tappable(go, "DisconnectCancelButton", view, "CancelButtonClicked");
		});
	}

	// The tab offered with the won-shield animation when the shields are full (shown as the animation plays, so hidden
	// until then), and the settings page's disconnect button under its Facebook-connected part.
	static void WireFourthShieldAndDisconnect(GameObject context)
	{
		var animations = (Component)UnityEngine.Object.FindObjectOfType(GameType("WheelAnimationManager"));
		if (animations?.GetType().GetProperty("Shield").GetValue(animations) is Component shield && shield != null)
		{
			shield.gameObject.SetActive(false);
			shield.transform.SetParent(context.transform, false);
			var tab = Child(shield.gameObject, "SendFourthShieldTab").AddComponent(GameType("SendFourthShieldTabView"));
			Set(tab, "_button", Tappable(tab.gameObject, "SendShieldTabButton", tab, "ButtonClickedHandler").AddComponent<UnityEngine.UI.Button>());
			// The screen around the tab, shown while the tab waits: a tap there declines it.
			var outside = Tappable(tab.gameObject, "SendShieldTabBackground", tab, "BackgroundClickedHandler");
			outside.SetActive(false);
			Set(tab, "_backgroundClickHandler", outside);
			Complete(tab, 0);
		}
		var settings = (Component)UnityEngine.Object.FindObjectOfType(GameType("MainMenuSettingsPage"));
		var gui = (Component)UnityEngine.Object.FindObjectOfType(GameType("GUIManager"));
		if (settings != null && Get(settings, "_disconnectButton") is GameObject disconnect)
		{
			disconnect.name = "FacebookDisconnectButton";
			disconnect.transform.SetParent(((GameObject)Get(settings, "_fbConnectedContainer")).transform, false);
			SceneCallOn(disconnect, gui, "ShowFacebookDisconnectPopup");
		}
	}
}
