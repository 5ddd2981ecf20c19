// The store's part of scene 2 and its popups (premium store, out-of-spins funnel, power-ups, promotions), wired as the scene would be.
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.Store;
using PirateKings.Framework;
using PirateKings.Framework.Views;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.Side_Menu.MessagePopups;
using UnityEngine;

public static partial class GameScenes
{
	static partial void PrefabsStore()
	{
		// The power-up store: one item a timed power-up, each with its buy button, named after its power-up once the store has set it.
		var item = StorePopup<PowerupStoreItemView>("Prefabs/PowerupStoreItem", (go, v) =>
		{
			Set(v, "_buyButton", PrefabCall(go, "BuyPowerupButton", v, "BuyButtonClickedHandler"));
			go.AddComponent<StorePowerupButtonName>();
		});
		StorePopup<PowerupStoreView>("Popups/PowerupsStore", (go, v) =>
		{
			Set(v, "_itemPrefab", item);
			PrefabCall(go, "PowerupStoreCloseButton", v, "OnCloseButtonClicked");
		});
		// The faster-miners offer the claim bar's power-up button opens: its buy and close buttons.
		StorePopup<PirateKings.Assets.Scripts.Framework.Views.Popups.BuyFasterMinersPowerupPopupView>("Popups/BuyFasterMiners", (go, v) =>
		{
			PrefabCall(go, "BuyFasterMinersBuyButton", v, "OnPurchaseButtonClicked");
			PrefabCall(go, "BuyFasterMinersCloseButton", v, "OnClosePopupButtonClicked");
		});
		// The promotional popup: its action button and its close button (the view listens to them).
		StorePopup<PromoPopupView>("Popups/Promo", (go, v) =>
		{
			Set(v, "_actionButton", Child(go, "PromoActionButton").AddComponent<UnityEngine.UI.Button>());
			Set(v, "_closeButton", Child(go, "PromoCloseButton").AddComponent<UnityEngine.UI.Button>());
		});
		// The funnel's video offer (the video area may register its own, later, which then wins).
		StorePopup<WatchVideoPopupView>("Popups/WactchVideo", (go, v) =>
		{
			Set(v, "_watchVideoButton", PrefabCall(go, "WatchVideoButton", v, "OnWatchVideoButtonClick").AddComponent<UnityEngine.UI.Button>());
			PrefabCall(go, "WatchVideoCloseButton", v, "OnCloseButtonClick");
		});
		// The out-of-cash offer when a theft explains the missing cash.
		StorePopup<PirateKings.Assets.Scripts.Popups.OutOfCashTheftPopupView>("Popups/OutOfCashTheft", (go, v) => PrefabCall(go, "OutOfCashTheftCloseButton", v, "OnCloseButtonClicked"));
	}

	static partial void WireStore()
	{
		var gui = Object.FindObjectOfType<GUIManager>();
		var contextView = Object.FindObjectOfType<GameplayContextView>();
		if (gui == null || contextView == null)
			return;
		// The top bar's store button: its persistent call opens the store the server names (upper_btn_store_type).
		StoreButton("TopBarStoreButton", () => gui.PremiumStoreToShowOnOpen("TopBar"));
		// The wood bar sits under the gameplay context view, so the panels it hosts reach that context.
		var bar = Object.FindObjectOfType<TopWoodBarView>();
		if (bar != null)
		{
			bar.transform.SetParent(contextView.transform, false);
			// A store pack is its own button (the prefab's button is on its root), so a tap on the pack buys it.
			if (Get(bar, "_premiumStorePrefab") is PremiumStoreView store && Get(store, "_storeItemPrefab") is PremiumStoreItemNew pack)
				Set(pack, "_button", pack.GetComponent<UnityEngine.UI.Button>() ?? pack.gameObject.AddComponent<UnityEngine.UI.Button>());
		}
		// The side menu's store buttons.
		var handlers = Object.FindObjectOfType<PirateKings.GUI.MainMenu.MainMenuSideMenuButtonHandlers>();
		if (handlers != null)
		{
			StoreButton("BuyCashSpinsButton", handlers.OnBuyCashSpinsButtonClick, handlers.gameObject);
			StoreButton("SpinStoreButton", handlers.OnSpinPremiumStoreClick, handlers.gameObject);
			StoreButton("CashStoreButton", handlers.OnCashPremiumStoreClick, handlers.gameObject);
		}
		// The power-ups nav button on the main screen.
		var indicator = Complete(Child(contextView.gameObject, "PowerupsIndicatorView").AddComponent<PowerupsIndicatorView>(), 0);
		StoreButton("PowerupsButton", ((PowerupsIndicatorView)indicator).OnIndicatorClicked, indicator.gameObject);
		// The finished islands' claim bar offers the faster-miners power-up; its button sits in the bar's purchase container.
		var claimBar = gui.IslandMapPopup != null ? gui.IslandMapPopup.ClaimBar : null;
		if (claimBar != null && Get(claimBar, "_purchasePowerupButton") is UnityEngine.UI.Button miners)
		{
			miners.transform.SetParent(((GameObject)Get(claimBar, "_purchasePowerupButtonContainer")).transform, false);
			miners.name = "BuyFasterMinersButton";
			miners.onClick.AddListener(claimBar.OnPurchasePowerupButtonClick);
		}
		// The promotional nav button (shown when the login names a promotion).
		var promo = Complete(Child(contextView.gameObject, "PromotionalNavButtonView").AddComponent<PirateKings.Assets.Scripts.Framework.Views.NavButtons.PromotionalNavButtonView>(), 0);
		StoreButton("PromoNavButton", ((PirateKings.Assets.Scripts.Framework.Views.NavButtons.PromotionalNavButtonView)promo).ButtonClickedHandler, promo.gameObject);
		// Out of spins / out of cash: the message popup's offers, each with its buy and close buttons.
		foreach (var (field, name) in new[] { ("_outOfSpinsMessagePopup", "OutOfSpins"), ("_outOfCashMessagePopup", "OutOfCash") })
		{
			// They sit under the popup's fading object, which its close hides (the popup's own object stays active).
			if (gui.MessagePopup != null && Get(gui.MessagePopup, field) is AbstractMessagePopup offer && Get(offer, "_fadingObject") is Component shown)
			{
				StoreButton(name + "BuyButton", offer.ConfirmAction, shown.gameObject);
				StoreButton(name + "CloseButton", offer.CloseClicked, shown.gameObject);
			}
		}
		// The funnel's later steps: the Facebook connect offer (inactive until its Show turns it on) and the invite popup, each with its close button.
		if (gui.FacebookConnectPopup != null && EngineHost.FindByName("FacebookConnectCloseButton") == null)
		{
			StoreButton("FacebookConnectCloseButton", gui.FacebookConnectPopup.CloseClicked, gui.FacebookConnectPopup.gameObject);
			gui.FacebookConnectPopup.gameObject.SetActive(false);
		}
		var invite = Object.FindObjectOfType<InvitePopup>();
		if (invite != null && EngineHost.FindByName("InviteCloseButton") == null)
			StoreButton("InviteCloseButton", invite.Close, (GameObject)Get(invite, "_root"));
		// The dark backgrounds start hidden; the old ones fade their sprites, the new ones fade through their animators.
		var dark = Object.FindObjectOfType<DarkBackgrounds>();
		if (dark != null)
			foreach (var field in new[] { "_mapBackground", "_popupBackground", "_blackBackground", "_transparentBackground" })
				if (Get(dark, field) is Component fader && fader.GetComponent<tk2dSprite>() == null)
				{
					fader.gameObject.AddComponent<tk2dSprite>();
					fader.gameObject.SetActive(false);
				}
		var backgrounds = Object.FindObjectOfType<UguiDarkBackgrounds>();
		if (backgrounds != null)
			foreach (var field in new[] { "_autoSpinVignette", "_blackBackground", "_halfBlackBackground", "_popupBackground", "_transparentBackground", "_promoPopupBackground" })
				if (Get(backgrounds, field) is GameObject go && go.GetComponent<Animator>() == null)
				{
					go.AddComponent<Animator>();
					go.SetActive(false);
				}
		// The store's special-offer bundle (shown when the login offers one) has its buy button.
		if (bar != null && Get(bar, "_premiumStorePrefab") is PremiumStoreView offerStore && Get(offerStore, "_purchaseButton") is UnityEngine.UI.Button offerBuy)
		{
			offerBuy.transform.SetParent(((GameObject)Get(offerStore, "_specialOfferBundleGameObject")).transform, false);
			offerBuy.name = "SpecialOfferBuyButton";
			SceneCallOn(offerBuy.gameObject, offerStore, "OnPurchaseSpecialOfferButtonClick");
		}
	}

	// Names a power-up store item's buy button after its power-up ("BuyPowerupButton.SpinCap"), as a player tells them apart by their icons.
	public sealed class StorePowerupButtonName : MonoBehaviour
	{
		void Start()
		{
			var view = GetComponent<PowerupStoreItemView>();
			((GameObject)Get(view, "_buyButton")).name = "BuyPowerupButton." + view.PowerupType;
		}
	}

	// A scene UI button whose onClick calls the given target.
	static UnityEngine.UI.Button StoreButton(string name, UnityEngine.Events.UnityAction onClick, GameObject parent = null)
	{
		var go = parent == null ? new GameObject(name) : Child(parent, name);
		var button = go.AddComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	// A prefab holding the view (with an animator, as popups have), filled as a scene asset would be.
	static T StorePopup<T>(string path, System.Action<GameObject, T> wire) where T : Component
	{
		T view = null;
		EngineHost.CreatePrefab(path, go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Animator>();
			view = go.AddComponent<T>();
			wire(go, view);
			Complete(view, 0);
		});
		return view;
	}

	// A button inside a prefab: its persistent call (kept by Instantiate) calls the method on the view.
	static GameObject PrefabCall(GameObject parent, string name, Component view, string method)
	{
		return Tappable(parent, name, view, method);
	}
}
