/*
 * Drives the main game HUD as a Unity singleton. Once the game manager is initialised, it sets up
 * the navigation, paytable, popup, shield, star and cash displays. It then keeps them in step with
 * server responses and island changes through events subscribed in Start and dropped in OnDestroy.
 * In-app purchases flow from ShopManager.BuyItem into OnPurchaseResponse and then ShowPurchase,
 * which plays per-type effects and ends in FinalizePurchaseProcess to release the purchase input
 * lock. Finishing an island runs MoveToNextIsland, the server callback OnFinishedIsland, then the
 * StartNextIslandSequence coroutine, holding an input lock until the new island arrives.
 * ShowQueuedPopups drains login-time queued items one per call.
 */
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using PirateKings;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.FX;
using PirateKings.InAppPurchase;
using PirateKings.Input;
using PirateKings.GUI;
using PirateKings.GUI.Popups;
using PirateKings.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Assets.Scripts.GUI.Side_Menu;
using MideRel;
using MideRel.Extensions;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using PirateKings.Game.Gameplay;

/// <summary>
/// This class manages all in-game visual aspects, also separated into sub GUI managers.
/// </summary>
[RequireComponent(typeof(ValueToTween))]
public class GUIManager : JellySingleton<GUIManager, GUIManager> {
    /// <summary>
    /// Compared against the server's upper_btn_store_type variable in PremiumStoreToShowOnOpen; a
    /// value matching neither string opens the cash store.
    /// </summary>
    private const string SPIN_STORE = "spin store";
    private const string CASH_STORE = "cash store";

    #region members

    //positions
    public Transform SlotNavMidPosition;
    /// <summary>
    /// World position where ShowDailyBonusNavButton places the slot navigation button.
    /// </summary>
    public Transform SlotNavRightPosition;
    public Transform IslandNavBottomPosition;
    public Transform WheelNavLeftPosition;
    public Transform WheelNavTopPosition;
    public Transform IslandNavTopPosition;
    public Transform MapNavPosition;
    /// <summary>
    /// These two positions are used only by ShowCompletedIslandNavigationButtons.
    /// </summary>
    public Transform CompleteSlotNavPosition;
    public Transform CompleteWheelNavPosition;

	public PaytablePopup PaytablePopup;
	public SimpleTextPopup SimpleTextPopup;
	public FacebookConnect FacebookConnectPopup;
	public MessagePopup MessagePopup;
	public CreditsPopup CreditsPopup;
    public IslandMapPopup IslandMapPopup;
    /// <summary>
    /// Prefab, not a scene instance: StartNextIslandSequence instantiates a fresh copy under
    /// PopupContainer for every next-island sequence.
    /// </summary>
    public NextIslandMapPopup NextIslandMapPopupPrefab;

    public TopBarCash TopMenuCash;
    public exSpriteFont TopMenuStars;
	/// <summary>
	/// Deactivated in Start and again after each fade-out completes; ShowBuyTokensButton and
	/// HideBuyTokensButton read its IsVisible to skip redundant fades.
	/// </summary>
	public GUIFader BuySlotTokensButton;

	/// <summary>
	/// UpdateShields shows the sprite at index i when i + 1 is at most the shield count, so the
	/// array length caps how many shields can be shown.
	/// </summary>
	public tk2dSprite[] Shields;
	/// <summary>
	/// Moved onto the last lit shield and played when a shield is gained.
	/// </summary>
	public ParticleSystem ShieldWonPS;

	public TopRightMenu TopRightMenu;
	public BreakLockAnimation BreakTheLock;

	public GUIFader FinishedIsland;
    public GameObject NextIslandButton;
    public GUIFader FoundTalviVo;
    /// <summary>
    /// The index passed to PlayStealButtonEffect, HideStealButton and HideStealButtons must fall
    /// inside this array.
    /// </summary>
    public StealButton[] StealButtons;

    public Vector2 CashTextExpansion = new Vector2(1.05f, 1.05f);
	public float CashUpdateTime = 1f;
	public float ShopShowHideSpeed = 0.3f;
    /// <summary>
    /// Duration in seconds of both the grow-in and the fade-out tween of the defense shield.
    /// </summary>
    public float DefenseShieldShowHideTime = 0.5f;
    /// <summary>
    /// Pause in seconds between the shield finishing its show tween and HideShield starting the
    /// reverse tween.
    /// </summary>
    public float DefenseShieldHideWaitTime = 1f;

	/// <summary>
	/// Camera target used by OpenPaytable when zooming in on the paytable.
	/// </summary>
	public Vector3 PaytableZoomPosition = new Vector3(0.72f, 0f, 0f);
	
	public GUISlider TopRightMenuSlider;
	public FlyingStar FlyingStar;
    public FlyingStar AvatarMenuFlyingStar;
	public Transform ShieldTargetPosition;
	/// <summary>
	/// Used only for the avatar popups; the other popups go through IPopupManager from the gameplay
	/// context or through StrangePopupManager.
	/// </summary>
	public PopupManager PopupManager;
	/// <summary>
	/// Parent for the next-island map popup instantiated in StartNextIslandSequence; the popup is
	/// placed at this container's origin.
	/// </summary>
	public Transform PopupContainer;

    public NavigationButton SlotNavButton;
    public NavigationButton WheelNavButton;
    public NavigationButton IslandNavButton;
    public NavigationButton MapNavButton;
    public tk2dSprite DefenseShield;

	/// <summary>
	/// When false, InviteFriendItems is still sized but its slots stay null.
	/// </summary>
	public bool DisplaysGenericFriendInvites = true;
    /// <summary>
    /// InviteFriendMaxAmount is used when the player has five or fewer friends and
    /// InviteFriendMinAmount otherwise; both default to three, so the array size only differs if
    /// they are changed in the inspector.
    /// </summary>
    public int InviteFriendMaxAmount = 3;
    public int InviteFriendMinAmount = 3;
    /// <summary>
    /// Passed along when ShowSideMenu re-enables the side menu's open-button colliders.
    /// </summary>
    public float SideMenuDisabledTime = 0.8f;

	public ParticleSystem StealButtonClickPS;

    private bool _mapNavButtonHidden;
    public InviteListItem InviteListPrefab;
    private SimplePlayer[] _inviteFriendItems;

    /// <summary>
    /// Last saved avatar and flag: loaded from player metadata by LoadProfileSettings and
    /// overwritten by UpdateProfile only when saveData is true.
    /// </summary>
    public byte SavedAvatarIndex;
    public byte SavedFlagIndex;
    /// <summary>
    /// Invoked by every UpdateProfile call, whether or not the choice is saved.
    /// </summary>
    public Action<byte, byte> OnChangedProfileSettings;
    
	private int _tweenEndCashAmount;
	private int _tweenStartCashAmount;
	private bool _shopLeftArrowVisible;
	private bool _shopRightArrowVisible;	
	private bool _topMenuScaledUp;
	private int _stealIslandIndex;
	private bool _movedFinishIslandPopup;
    /// <summary>
    /// Set when the queued Facebook-connected popup is shown and consumed by the next queued invite
    /// popup, which then reports AfterFacebookConnect instead of Login.
    /// </summary>
    private bool _showedFacebookConnected;
    private int _coins;
	public ParticleSystem StarWonPS;
    /// <summary>
    /// Drives the defense shield tween; fetched in Start from the ValueToTween component that the
    /// RequireComponent attribute guarantees.
    /// </summary>
    private ValueToTween _valueToTween;
    /// <summary>
    /// Raised from ShowPurchase for each valid purchase response, before its animations play; all
    /// listeners are cleared in OnDestroy.
    /// </summary>
    public event Action<InAppPurchaseResponse> OnSuccessfulIAP;

    /// <summary>
    /// Input lock handle shared by MoveToNextIsland, its finish sequence and ShowPremiumStore.
    /// </summary>
    private InputLockObject _inputLock;
    /// <summary>
    /// Held from ShowPurchase until FinalizePurchaseProcess; VerifyInputLock releases a leftover
    /// one before a new purchase display begins.
    /// </summary>
    private InputLockObject _purchaseInputLock;
    public SimplePlayer[] InviteFriendItems {
        get { return _inviteFriendItems; }
        private set { _inviteFriendItems = value; }
    }

    #endregion
    #region properties
    /// <summary>
    /// Resolved through the service locator on each access, so it reflects whatever main menu
    /// interface is registered at that moment.
    /// </summary>
    private IMainMenuInteractionInterface SideMenuController
    {
        get { return JellyServiceLocator.MainMenuInterface; }
    }
	#endregion

    #region init

    /// <summary>
    /// Returning early leaves events unsubscribed, invite items unset and _valueToTween unassigned
    /// for this object's lifetime, since Unity calls Start only once.
    /// </summary>
    private void Start() {
        //bail out if game manager wasn't initialised yet
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit) {
            return;
        }

        // Lets the slot button null this reference when it is destroyed, so the later null checks
        // skip it.
        SlotNavButton.OnDestroy += OnSlotNavDestroy;

        //hide paytable
        PaytablePopup.gameObject.SetActive(false);

        //hide token panel and buttons
        BuySlotTokensButton.gameObject.SetActive(false);

        //hide steal buttons at start
        foreach (var stealButton in StealButtons) {
            stealButton.gameObject.SetActive(false);
        }

        //load up player profile
        JellyServiceLocator.MainMenuInterface.SetPlayerProfile(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata, false, false, true);

        //message popup
        MessagePopup.Initialize();

        //shield tween
        _valueToTween = GetComponent<ValueToTween>();

        SubscribeToEvents();
        InitializeInviteFriendItems();

        // Without the cash collector feature, the map button is destroyed and the field nulled;
        // HideNavigationButtons checks for null before using it.
        if (JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled) {
            IslandMapPopup.IslandMap.PirateShop.ItemPurchased += OnPirateBuilderPurchased;
        } else {
            Destroy(MapNavButton.gameObject);
            MapNavButton = null;
        }
    }

    /// <summary>
    /// Each handler is removed before it is added, so calling this twice still leaves one
    /// subscription rather than two.
    /// </summary>
    private void SubscribeToEvents() {
        CkmClient.OnServerResponse -= OnServerResponse;
        CkmClient.OnServerResponse += OnServerResponse;
        CkmClient.OnPlayerIslandChanged -= UpdateShop;
        CkmClient.OnPlayerIslandChanged += UpdateShop;
        JellyServiceLocator.GameplayEventBus.MenuDragEnd -= HandleNavigationButtons;
        JellyServiceLocator.GameplayEventBus.MenuDragEnd += HandleNavigationButtons;
    }

    public void TryShowingMaxCapIcon() {
        if (!JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView ||
            !JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.HasMaxGold
        ) {
            return;
        }
    }

    /// <summary>
    /// Refreshes the cash display from the latest server player image after a pirate shop purchase.
    /// </summary>
    private void OnPirateBuilderPurchased() {
        UpdateCash(CkmClient.LatestPlayerImage.Cash);
    }
	
    #endregion

    #region navigation bar

    /// <summary>
    /// These destroy callbacks null the cached references, so later show and hide calls stop
    /// touching destroyed buttons.
    /// </summary>
    private void OnSlotNavDestroy() {
        SlotNavButton = null;
    }

    private void OnWheelNavDestroy() {
        WheelNavButton = null;
    }

    private void OnIslandNavDestroy() {
        IslandNavButton = null;
    }

    /// <summary>
    /// Opens the island map and hides the map button while the map is open.
    /// </summary>
    private void OnMapNavPress() {
        StartCoroutine(IslandMapPopup.Show());
        MapNavButton.Hide();
        _mapNavButtonHidden = true;
    }

    /// <summary>
    /// Same as OnMapNavPress, but opens the map without its claim menu.
    /// </summary>
    private void OnMapNavPressNoClaim() {
        StartCoroutine(IslandMapPopup.ShowWithoutClaimMenu());
        MapNavButton.Hide();
        _mapNavButtonHidden = true;
    }

    #endregion

    #region responses

    /// <summary>
    /// Unity's overloaded bool check is false for a destroyed component, so a response arriving
    /// after teardown is ignored.
    /// </summary>
    private void OnServerResponse(BaseServerResponse baseServerResponse) {
        //bail out if this manager was shut down
        if (!this || !gameObject) {
            return;
        }

        var buildResponse = baseServerResponse as UpgradeCompleteIslandResponse;
        var build2Response = baseServerResponse as BuildResponse;
        var getAvailableResponse = baseServerResponse as GetAvailablePirateAvatarsListResponse;
        var setPirateResponse = baseServerResponse as SetCurrentPlayerPirateAvatarResponse;
        var buyPirateResponse = baseServerResponse as BuyPirateAvatarResponse;
        var videoBonusClaimResponse = baseServerResponse as VideoBonusClaimResponse;
        // The six response kinds listed are skipped when valid; any other response, and invalid
        // ones of these kinds, refresh the star count. For example, a valid BuildResponse returns
        // here, while an invalid one falls through to UpdateStars.
        var isAlreadyHandled = buildResponse != null || build2Response != null ||
                            getAvailableResponse != null || setPirateResponse != null ||
                            buyPirateResponse != null || videoBonusClaimResponse != null;

        if (isAlreadyHandled && baseServerResponse.IsValid) {
            return;
        }

        UpdateStars();  
    }

    #endregion

    #region GUI managing

    private void InitializeInviteFriendItems() {
        // Example: with 4 friends the count is at most 5, so the array gets InviteFriendMaxAmount
        // slots; with 8 friends it gets InviteFriendMinAmount.
        InviteFriendItems = new SimplePlayer[JellyServiceLocator.FriendsManager.FriendsCount <= 5 ? InviteFriendMaxAmount : InviteFriendMinAmount];
        if (DisplaysGenericFriendInvites) {
            for (var i = 0; i < InviteFriendItems.Length; i++) {
                // Each slot gets a generic invite entry rather than a real friend.
                InviteFriendItems[i] = new SimplePlayer{ PlayerType = SimplePlayer.SimplePlayerType.Invite };
            };
        }
    }

    /// <summary>
    /// For use on start to load GUI with data fetched from server in login response
    /// </summary>
    public void InitVisual(string playersName, Player playerState)
    {
        //update visuals
        if (!string.IsNullOrEmpty(playersName)) {
            // A null or empty name leaves the currently displayed name as it is.
            UpdatePlayerName(playersName);
        }

        // Cash and shields are set without animation because this is the initial load.
        UpdateCash(playerState.Cash, false);
        UpdateShields(playerState.Shields, false);
        UpdateStars();

        if (TopRightMenu == null) {
            // Returning here also skips the tutorial menu setup below.
            Debugger.Log("TopRightMenu not linked", Debugger.LogLevelType.Error);
            return;
        }

        //tutorial-specific stuff
        if (TutorialManager.Instance.InTutorial)
        {
            
            //if side menu button should be disabled
            if (!TutorialManager.Instance.ShowSideMenu) {
                HideSideMenu(true);
            }

            if (!TutorialManager.Instance.ShowTopMenu)
            {
                // SlideOut(false) removes the top-right menu without animation when the tutorial
                // keeps it hidden.
                TopRightMenuSlider.SlideOut(false);
            }
            else
            {
                TopRightMenu.UpdateVisual();
            }

            
        }
    }

    public void LoadProfileSettings() {
        SavedAvatarIndex = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Avatar;
        SavedFlagIndex = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Flag;
    }

	/// <summary>
	/// The popup coroutine runs on this object, so Unity stops it if this manager's GameObject is
	/// destroyed or deactivated.
	/// </summary>
	public void ShowSimpleTextPopup(SimpleTextPopup.MessageTextType type, bool disableInput, float showTime = -1, params object[] parameters)
	{
		StartCoroutine(this.SimpleTextPopup.Show(type, disableInput, showTime, parameters));
	}

    /// <summary>
    /// Clears every overlapping element first: the text popup, token countdown, buy button,
    /// top-right and side menus, and navigation buttons. It then zooms the camera and plays the
    /// zoom sound before starting the paytable coroutine.
    /// </summary>
    public void OpenPaytable()
    {
        if (SimpleTextPopup.IsOpen)
        {
            SimpleTextPopup.Close();
        }

        if (JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Fader.IsVisible) {
			JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Hide();
		}
		
        HideBuyTokensButton();

        HideTopRightMenu(true);
        HideSideMenu(true);
        HideNavigationButtons();

        JellySingletonHolder<CameraManager, CameraManager>.Instance.MoveCameraToPosition(PaytableZoomPosition, false);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.PaytableZoom);

        StartCoroutine(PaytablePopup.Show(false));
    }

    public void ClosePaytable() {
        PaytablePopup.Close();
    }

    /// <summary>
    /// Buys the first item of the slot tokens package from the login response, logging the
    /// popup-opened analytics event first; the result comes back through OnPurchaseResponse.
    /// </summary>
    public void OnClickedPurchaseTokensButton() {
        
        var tokensPackage = LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage;

        var spinProduct = tokensPackage.Items[0];
        AnalyticsManager.LogInAppEvent(
            AnalyticsManager.ComplexEventType.InApp_Purchase_Popup_Opened,
            spinProduct.ID,
            InAppType.SlotSpins,
            3f,
            spinProduct.PriceTier,
            PurchaseTriggerType.SlotMachine
        );    
		JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(spinProduct.ID, InAppType.SlotSpins, PurchaseTriggerType.SlotMachine, string.Empty,            OnPurchaseResponse, true);
	}

	/// <summary>
	/// Every path except the early exit for a destroyed or uninitialised manager reports the
	/// outcome to the gameplay event bus. Null and invalid responses finalize at once; a valid one
	/// is handed to ShowPurchase, which finalizes when its effects end.
	/// </summary>
	public void OnPurchaseResponse(InAppPurchaseResponse inAppPurchaseResponse)
	{
        //bail out if manager was shut down
        if (!this || !gameObject || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit) {
            return;
        }

        //invalid inapp
        if (inAppPurchaseResponse == null) {
			FinalizePurchaseProcess();
            JellyServiceLocator.GameplayEventBus.ReportInAppPurchaseComplete(false);
            return;
		}

        var message = string.Format("Received in app purchase, is valid: {0}, amount: {1}, type: {2}, result: {3}",
                                    inAppPurchaseResponse.IsValid,
                                    inAppPurchaseResponse.Amount,
                                    inAppPurchaseResponse.PurchaseType,
                                    inAppPurchaseResponse.Result);
        JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
        
        //refresh token button also on cancel
        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ShowAndUpdateButton();

        //if purchase was not successful
        if (!inAppPurchaseResponse.IsValid) {
            //show error popup
            if (inAppPurchaseResponse.ErrorCode != ErrorCodeType.PurchaseCancelled) {
                // Reached for any failure except a user cancel, which finalizes without a popup.
                Debug.Log(String.Format("Error: in app purchase error: {0}", inAppPurchaseResponse.ErrorCode));
                StartCoroutine(SimpleTextPopup.Show(global::SimpleTextPopup.MessageTextType.PurchaseFailure, false, 3f));
            }
            FinalizePurchaseProcess();
            JellyServiceLocator.GameplayEventBus.ReportInAppPurchaseComplete(false);
            return;
        }

        // Releases any purchase lock left from an earlier display before ShowPurchase takes a new
        // one.
        VerifyInputLock();

		//if valid, show purchase
        StartCoroutine(ShowPurchase(inAppPurchaseResponse));
        // StartCoroutine runs ShowPurchase only up to its first yield, so success is reported
        // while the purchase animations may still be playing.
        JellyServiceLocator.GameplayEventBus.ReportInAppPurchaseComplete(true);
    }

    private void VerifyInputLock() {
        if (_purchaseInputLock != null) {
            JellyServiceLocator.InputManager.UnlockInput(_purchaseInputLock);
            _purchaseInputLock = null;
        }
    }

	public void ShowPaymentInitiatedMessage()
	{
		SimpleTextPopup.Show(global::SimpleTextPopup.MessageTextType.PurchaseInitiated, false, 3f);
	}
	
	/// <summary>
	/// Shows the failure text through StrangePopupManager rather than the SimpleTextPopup
	/// coroutine.
	/// </summary>
	public void ShowPurchaseFailureMessage()
	{
        var message = SimpleTextPopup.GetMessageText(global::SimpleTextPopup.MessageTextType.PurchaseFailure);
        JellyServiceLocator.StrangePopupManager.ShowTextMessage(message, true, 3f);
	}
	
	/// <summary>
	/// Closes the top menu, locks input and notifies OnSuccessfulIAP. It then plays the effect for
	/// the purchase type and shows its success text; FinalizePurchaseProcess at the end releases
	/// the lock.
	/// </summary>
	public IEnumerator ShowPurchase(InAppPurchaseResponse inAppPurchaseResponse)
	{
		//close top menu if open
		if (JellySingletonHolder<TopMenu, TopMenu>.Instance.IsOpen) {
			yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Close());
		}
      
        _purchaseInputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Show Purchase", false));
		//process the purchase
		var purchase = inAppPurchaseResponse.PurchaseType;
        OnSuccessfulIAP.SafeInvoke(inAppPurchaseResponse);
		var amount = inAppPurchaseResponse.Amount;
		
		switch (purchase) {
		case InAppType.Spins:
			if (MessagePopup.IsOpen) {
				MessagePopup.Close(AnalyticsManager.ExtraData.BuySpins);
			}

		    // Spin purchases are shown on the wheel, so the view transitions there first unless it
		    // is already on the wheel.
		    if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel)
		    {
		        yield return JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None);
		    }
		    
            yield return StartCoroutine(PlaySpinAnimation());

			// The spin bar here and the cash display in the next case read the latest server
			// player image rather than adding the amount locally.
			JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
            var message = SimpleTextPopup.GetMessageText(global::SimpleTextPopup.MessageTextType.PurchaseSpinsSuccess, amount);
            JellyServiceLocator.StrangePopupManager.ShowTextMessage(message,  true, 3f);
			break;
		case InAppType.Cash:
			if (MessagePopup.IsOpen) {
				MessagePopup.Close(AnalyticsManager.ExtraData.BuyCash);
			}

            yield return StartCoroutine(PlayCashAnimation());

            var latestPlayerImage = CkmClient.LatestPlayerImage;
            UpdateCash(latestPlayerImage.Cash);

            AchievementManager.OnCashGain(amount);

            var message2 = SimpleTextPopup.GetMessageText(global::SimpleTextPopup.MessageTextType.PurchaseCashSuccess, amount);
            JellyServiceLocator.StrangePopupManager.ShowTextMessage(message2, true, 3f);
			break;
		case InAppType.SlotSpins:
            // Slot tokens are added locally by amount, unlike spins and cash, which are read back
            // from the player image.
            JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins(amount);
            var message3 = SimpleTextPopup.GetMessageText(global::SimpleTextPopup.MessageTextType.PurchaseTokenSuccess, amount);
            JellyServiceLocator.StrangePopupManager.ShowTextMessage(message3, true, 3f);
			break;
		default:
			// Unknown types still reach FinalizePurchaseProcess below, so the lock and loading
			// icon are cleared.
			Debug.LogError("Error: Unhandled in-app purchase type: " + purchase);			
			ShowPurchaseFailureMessage();
			break;
		}

		FinalizePurchaseProcess();
	}
	
	/// <summary>
	/// Called for every purchase outcome: unlocks with whatever lock handle is stored, clears the
	/// handle, and hides the loading icon and popup background.
	/// </summary>
	public void FinalizePurchaseProcess()
	{
	    JellyServiceLocator.InputManager.UnlockInput(_purchaseInputLock);
		_purchaseInputLock = null;
		JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Hide();
		JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);
    }
	
	/// <summary>
	/// The sound plays after the premium store cash effect finishes, not alongside it.
	/// </summary>
	public IEnumerator PlayCashAnimation() {
		var premiumStoreFxManager = JellyServiceLocator.PremiumStoreFxManager;
		yield return StartCoroutine(premiumStoreFxManager.PlayCashAnimation());
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseCash);
    }
	
	/// <summary>
	/// Both sounds play after the spin effect finishes.
	/// </summary>
	public IEnumerator PlaySpinAnimation() {
		var premiumStoreFxManager = JellyServiceLocator.PremiumStoreFxManager;
		yield return StartCoroutine(premiumStoreFxManager.PlaySpinAnimation());
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseSpins);
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill);
    }
	
	public void ShowTreasureChestPopup() {
		// The free spin amount from the login variables fills in the popup text.
		StartCoroutine(SimpleTextPopup.Show(global::SimpleTextPopup.MessageTextType.TreasureChestUnavailable, false, 2f, LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount));
    }
	
	public IEnumerator WhiteCoverFlicker(int FlickerAmount) {
		int flickerIndex = 0;
		while (flickerIndex < FlickerAmount) {
			yield return new WaitForEndOfFrame();
			flickerIndex++;
		}
	}
	
	/// <summary>
	/// Single entry point for displayed cash. It updates the side menu and the top bar, which
	/// animates unless told otherwise and receives the stolen flag, then reports the new amount on
	/// the event bus.
	/// </summary>
	public void UpdateCash(int newAmount, bool animate = true, bool wasStolen = false)
	{
        JellyServiceLocator.MainMenuInterface.UpdatePlayerCash(newAmount);
		TopMenuCash.UpdateCash(newAmount, animate, wasStolen);
        JellyServiceLocator.GameplayEventBus.ReportPlayerVisualCashAmountChanged(newAmount);
	}

	public void UpdateSpins(int spinAmount)
	{
        JellyServiceLocator.MainMenuInterface.UpdateSpinsAmount(spinAmount);
    }

	/// <summary>
	/// Refreshes the slot machine button before fading in; returns at once if already visible.
	/// </summary>
	public void ShowBuyTokensButton()
	{
		if (BuySlotTokensButton.IsVisible) {
			return;
		}
        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ShowAndUpdateButton();
        StartCoroutine(BuySlotTokensButton.FadeIn());
    }

    public void HideBuyTokensButton()
    {
        if (!BuySlotTokensButton.IsVisible) {
            return;
        }

        // Deactivation waits for the fade-out callback, so the fade plays out before the object is
        // turned off.
        BuySlotTokensButton.FadeOut(OnBuyTokensButtonHidden);
    }

    private void OnBuyTokensButtonHidden()
    {
        BuySlotTokensButton.gameObject.SetActive(false);
    }

	/// <summary>
	/// Example: with three shield sprites and shieldAmount 2, indices 0 and 1 satisfy i + 1 &lt;= 2
	/// and are shown, index 2 is hidden, and litShield ends as index 1. The profile shield mirror
	/// is updated for every index.
	/// </summary>
	public void UpdateShields(int shieldAmount, bool overrideAddedShield = false)
	{
        tk2dSprite litShield = null;
		
		for(int shieldIndex = 0; shieldIndex < Shields.Length; shieldIndex++) {
			var shield = Shields[shieldIndex];
		    var isShieldShown = shieldIndex + 1 <= shieldAmount;
			if (isShieldShown) {
                litShield = shield;
            }
			shield.gameObject.SetActive(isShieldShown);
			JellyServiceLocator.MainMenuInterface.EnableProfileShield(shieldIndex, isShieldShown);
		}
		
		// The particle plays only when the wheel flagged an added shield or the caller forces it,
		// and only if at least one shield is lit; with zero shields nothing plays.
		if (JellySingletonHolder<IWheel, Wheel>.Instance.AddedShield || overrideAddedShield) {
            if (litShield != null) {
                ShieldWonPS.transform.localPosition = litShield.transform.localPosition;
                ShieldWonPS.Play();
            }
        }
    }

    /// <summary>
    /// The star count is copied from the latest player image into player metadata before the island
    /// name view reads that metadata.
    /// </summary>
    public void UpdateStars() {
        int stars = CkmClient.LatestPlayerImage.RankPoints;
        JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.RankPoints = stars;
        JellyServiceLocator.MainMenuInterface.UpdateStarsAmount(stars);
        JellySingletonHolder<IslandNameView, IslandNameView>.Instance.UpdateVisual(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata);

        // N0 adds group separators with no decimals; for example, 12345 shows as 12,345 under an
        // English culture.
        TopMenuStars.text = stars.ToString("N0");
        TopMenuStars.Commit();
    }

    public void UpdatePlayerName(string playerName) {
        JellyServiceLocator.MainMenuInterface.SetPlayerName(playerName);
    }

	public void ShowBreakLockText()
	{	    
		StartCoroutine(BreakTheLock.Show());
	}

    /// <summary>
    /// Shown only on the player's island view, with no transition running and the panel not already
    /// visible.
    /// </summary>
    public void ShowFinishIsland()
    {
        if (FinishedIsland.IsVisible 
            || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView
            || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning) {

            return;
        }

        JellySingletonHolder<FireworksAudioManager, FireworksAudioManager>.Instance.Play();
        // The next island button is hidden once the last island has been finished.
        NextIslandButton.SetActive(!JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishMaxIsland);
        StartCoroutine(FinishedIsland.FadeIn());
        JellyServiceLocator.TraceLogManager.WriteEntry("Player finished island level: " + CkmClient.LatestPlayerIslandImage.Level, "Main");
    }
	
	/// <summary>
	/// If the island is finished, the fireworks keep playing at lower volume; otherwise they stop.
	/// </summary>
	public void HideFinishIsland()
	{
		FinishedIsland.FadeOut();
        
        if (JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishIsland) {
            JellySingletonHolder<FireworksAudioManager, FireworksAudioManager>.Instance.LowerVolume();
        } else {
            JellySingletonHolder<FireworksAudioManager, FireworksAudioManager>.Instance.Stop();
        }
	}

    public void ShowMessagePopup(MessagePopup.PopupType type, bool disableInput, PopupTrigger trigger = PopupTrigger.None, float showTime = -1, params object[] parameters)
    {
		StartCoroutine(MessagePopup.Show(type, disableInput, trigger, showTime, parameters));
    }

    public void UpdateProfile(byte avatar, byte flag, bool saveData)
    {
        if (saveData)
        {
            SavedAvatarIndex = avatar;
            SavedFlagIndex = flag;
        }
        
        OnChangedProfileSettings(avatar, flag);
    }

	/// <summary>
	/// Locks input for the whole finish flow; OnFinishedIsland unlocks on each failure, and
	/// StartNextIslandSequence unlocks at its end.
	/// </summary>
	public void MoveToNextIsland()
    {
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "MoveToNextIsland", false));
        string[] friendIds = null;
	    var preloginManager = JellyServiceLocator.PreloginManager;
        // When the prelogin data forbids sending Facebook ids, null is sent instead of the friend
        // list.
        if (!preloginManager.Data.DontSendFacebookIdsToServer) {
            friendIds = JellyServiceLocator.PirateKingsFacebook.PlayingFriendsIds;
        }
		CkmClient.FinishIsland(friendIds, OnFinishedIsland);
	}

    /// <summary>
    /// A connection failure only unlocks input; an invalid response or a null island also clears
    /// the modal state.
    /// </summary>
    private void OnFinishedIsland(FinishIslandResponse baseServerResponse)
    {
        //connection issue
        if (baseServerResponse.IsConnectionFailure)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            return;
        }

        //invalid response
        if (!baseServerResponse.IsValid)
        {
            Debug.LogError("Failed to finish island; invalid server response: " + baseServerResponse.ErrorCode);
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            JellyServiceLocator.InputManager.ClearModal();
            return;
        }

        //null island?!
        if (baseServerResponse.Island == null)
        {
            Debug.LogError("Failed to finish island; retrieved island is null.");
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            JellyServiceLocator.InputManager.ClearModal();
            return;
        }
        
        //got new island!
        CompletedIslandsDataManager.RegisterAdditionalEconomy(baseServerResponse.PreviousCompletedIslandEconomy, (byte)(baseServerResponse.Island.Level - 1));
        //now that it's safe (or at least not as unsafe), update island shop prices
        JellySingletonHolder<IslandManager, IslandManager>.Instance.UpdateShopPrices(baseServerResponse.NewIslandShopPrice);

        //analytics
        var userTracking = JellyServiceLocator.UserTrackingManager;

        // Level - 1 is the island just completed: a new island at level 5 registers economy,
        // analytics and achievements for level 4.
        userTracking.ReportIslandFinish(baseServerResponse.Island.Level - 1);
        OpenGraph.PostCompleteIsland(baseServerResponse.Island.Level - 1, JellyServiceLocator.PirateKingsFacebook.FirstName);
        // The current-island analytics value uses the new level, not Level - 1.
        AnalyticsManager.CurrentUserIsland = baseServerResponse.Island.Level;
        AnalyticsManager.LogMoveToNewIsland(baseServerResponse.Island.Level - 1);

        AchievementManager.OnIslandComplete(baseServerResponse.Island.Level - 1);

        //finish island sequence
        StartCoroutine(StartNextIslandSequence(baseServerResponse.Island));
    }

    /// <summary>
    /// Hides the HUD and plays the map and ship animation while the new island loads. It then
    /// restores the HUD and releases the input lock taken in MoveToNextIsland; the event bus is
    /// told when the sequence starts and ends.
    /// </summary>
    private IEnumerator StartNextIslandSequence(PlayerIsland nextIsland)
    {
        JellyServiceLocator.GameplayEventBus.ReportFinishIslandSequenceStarted();
        
        FinishIslandTreasure.Instance.IsPlaying = true;

        //make arrow final star appear immediately
        IslandManager.Instance.PlayerIsland.CollectAllStars(false);

        //top left
        IslandNameView.Instance.Hide(true);

        //top right
        HideSideMenu(false);
        //bottom right
        HideTopRightMenu();

        HideNavigationButtons();

        //add shop hide to sequence, so it won't show again before player island changes
        IslandNameView.Instance.gameObject.SetActive(false);
        // Started without waiting, so the shop hides while the map sequence continues.
        StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(false));

        JellySingletonHolder<IslandManager, IslandManager>.Instance.Waves.Stop(true);
        // The waves are stopped and given empty particles until they play again near the end of
        // the sequence.
        JellySingletonHolder<IslandManager, IslandManager>.Instance.Waves.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles);


        // A fresh popup is instantiated for each sequence and parented at the container's origin.
        var nextIslandMapPopup = (NextIslandMapPopup)Instantiate(NextIslandMapPopupPrefab);
        nextIslandMapPopup.transform.parent = PopupContainer;
        nextIslandMapPopup.transform.localPosition = Vector3.zero;
        yield return StartCoroutine(nextIslandMapPopup.Show());
        
        //wait for map
        yield return new WaitForSeconds(nextIslandMapPopup.NextIslandMap.FoldingTime);
        //ship sail
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShipSail);
        JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.MoveIsland(true);
        
        
        // The island update runs in parallel; its load progress is polled in the loop below.
        StartCoroutine(JellySingletonHolder<IslandManager, IslandManager>.Instance.UpdatePlayerIsland(nextIsland));
        JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.InitializeFlag(false);

        JellySingletonHolder<FinishIslandTreasure, FinishIslandTreasure>.Instance.ShowChest();
        
        // Example: at Time.time 10, with ShipAnimationDelay 1 and a 4-second ship clip, this is
        // 14.7. After the loop, ReturnIsland plus the 0.3 s wait below puts Lower at 15, the
        // clip's end, provided loading finished by then.
        var timeToWaitForArrival = (Time.time + nextIslandMapPopup.NextIslandMap.ShipAnimationDelay + nextIslandMapPopup.NextIslandMap.Ship.clip.length) - .3f;
        float islandLoadProgress = JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.GetIslandLoadProgress();
        // Loops until the island has fully loaded and the ship time has passed, updating the
        // loading text each frame; a slow load holds the sequence past the ship animation.
        while (islandLoadProgress < 1 || Time.time < timeToWaitForArrival)
        {
            islandLoadProgress = JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.GetIslandLoadProgress();
            nextIslandMapPopup.NextIslandMap.SetLoadingText(islandLoadProgress);
            yield return new WaitForEndOfFrame();
        }

        // From here, fixed pauses of 0.3, 1, 2, 1 and 1 seconds pace the map drop, the arrival,
        // the map close and the flag.
        JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.ReturnIsland(false);
        yield return new WaitForSeconds(0.3f);
        nextIslandMapPopup.Lower();
        //drop map sound
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.MapDrop1);
        yield return new WaitForSeconds(1f);
        //arrive and drop map 2 sounds
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ArriveToIsland);
        yield return new WaitForSeconds(2f);

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.MapDrop2);
        nextIslandMapPopup.Close();
        yield return new WaitForSeconds(1f);
        
        //flag goes down
        JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.ShowFlag();		

        yield return new WaitForSeconds(1f);

        //top left
        IslandNameView.Instance.ClearHideLock();
        // Hide(true) at the start of the sequence is undone with ClearHideLock just before the
        // name view is shown again.
        StartCoroutine(IslandNameView.Instance.Show(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata));

        JellySingletonHolder<IslandManager, IslandManager>.Instance.Waves.Play(true);

        //input unlock
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        JellyServiceLocator.InputManager.ClearModal();
        
        FinishIslandTreasure.Instance.AutoOpenChest();

        JellyServiceLocator.GameplayEventBus.ReportFinishIslandSequenceEnd();
    }

    /// <summary>
    /// Respects the tutorial's ShowSideMenu flag and does nothing if the tab is already visible.
    /// </summary>
    public void ShowSideMenu() {
        if (!SideMenuController.IsTabVisible && TutorialManager.Instance.ShowSideMenu) {
            SideMenuController.ShowSideMenuTab();
            SideMenuController.EnableOpenButtonColliders(true, SideMenuDisabledTime);
        }
    }

    /// <summary>
    /// The open-button colliders are disabled before the tab hides; nothing happens if the tab is
    /// not visible.
    /// </summary>
    public void HideSideMenu(bool animate = true) {
        if (SideMenuController.IsTabVisible) {
            JellyServiceLocator.MainMenuInterface.EnableOpenButtonColliders(false);
            SideMenuController.HideSideMenuTab(animate);
        }
    }

    /// <summary>
    /// The popup opens from the Refresh callback, so it shows the refreshed statistics data.
    /// </summary>
    public void ShowStatistics()
    {
        var popupManager = JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
        Assets.Scripts.GUI.Side_Menu.StatisticsManager.Instance.Refresh(() =>
            popupManager.ShowPopup(PopupNamesType.Statistics,   new GameStatisticsData(Assets.Scripts.GUI.Side_Menu.StatisticsManager.Instance.StatisticsData)));
    }

    public void ShowIncentiveChestPopup(VideoBonusClaimResponse videoBonusClaimResponse)
    {
        var popupManager = JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
        var responseData = new VideoBonusClaimResponseData(videoBonusClaimResponse);
        popupManager.ShowPopup(PopupNamesType.IncentiveChestPopup, responseData);
    }

    /// <summary>
    /// The event bus reports fire only when visibility actually changes, in both this method and
    /// HideTopRightMenu.
    /// </summary>
    public void ShowTopRightMenu()
    {
        if (!TopRightMenuSlider.IsVisible) {
            TopRightMenuSlider.SlideIn();
            JellyServiceLocator.GameplayEventBus.ReportShowTopRightMenu();
        }
    }

    public void HideTopRightMenu(bool animate = true)
    {
        if (TopRightMenuSlider.IsVisible) {
            TopRightMenuSlider.SlideOut(animate);
            JellyServiceLocator.GameplayEventBus.ReportHideTopRightMenu();
        }
    }

    /// <summary>
    /// Maps the caller id to an analytics tag: paytable, settings and profile each have their own,
    /// and any other string uses the general button tag. This path always turns
    /// invite-after-connect off.
    /// </summary>
    public void ConnectToFacebook(string buttonIdStr)
    {
        AnalyticsManager.ExtraData buttonId = AnalyticsManager.ExtraData.FbConnectGeneralButton;

        switch (buttonIdStr)
        {
            case "paytable":
                buttonId = AnalyticsManager.ExtraData.PaytableFbConnect;
                break;
            case "settings":
                buttonId = AnalyticsManager.ExtraData.SettingsFbConnect;
                break;
            case "profile":
                buttonId = AnalyticsManager.ExtraData.ProfileFbConnect;
                break;
        }

        ConnectToFacebook(false, buttonId);
    }

    /// <summary>
    /// ShowInvitePopup is stored on the login container and read later by ShowQueuedPopups.
    /// </summary>
    public void ConnectToFacebook(bool showInviteAfterInvite, AnalyticsManager.ExtraData buttonId) {
        LoginResponseContainer.ShowInvitePopup = showInviteAfterInvite;
        JellySingletonHolder<GameManager, GameManager>.Instance.ConnectToFacebook(buttonId);
    }

    public void LogOutFacebook() {
        JellySingletonHolder<GameManager, GameManager>.Instance.LogOutFacebook();
    }

    /// <summary>
    /// Reloads the preloader scene only for a valid response with no connection failure.
    /// </summary>
    private void ResetPlayerCallback(BaseServerResponse baseServerResponse)
    {
        if (!baseServerResponse.IsValid || baseServerResponse.IsConnectionFailure) {
            return;
        }
        
        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
    }

	/// <summary>
	/// Pops the buttons in array order, 0.1 s apart, each with a random pitch between 0.8 and 1.2;
	/// with four buttons the last appears about 0.3 s after the first.
	/// </summary>
	public IEnumerator ShowStealButtons() {
		int buttonIndex = 0;
		while (buttonIndex < StealButtons.Length) {
			StealButton btn = StealButtons[buttonIndex];
			
			btn.gameObject.SetActive(true);
			btn.Bump();
			btn.GetComponent<Collider>().enabled = true;
			
			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealNumberPop, false, UnityEngine.Random.Range(0.8f, 1.2f));
			
			yield return new WaitForSeconds(0.1f);
			buttonIndex++;
		}
	}

	/// <summary>
	/// The single click particle system is reparented onto the pressed button and placed one unit
	/// along its negative local z axis before playing.
	/// </summary>
	public void PlayStealButtonEffect(int buttonIndex)
	{
		var stealButton = StealButtons[buttonIndex];
		
		//turn on particle
		StealButtonClickPS.transform.parent = stealButton.transform;
		StealButtonClickPS.transform.localPosition = -Vector3.forward;
	    StealButtonClickPS.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles,0);
		StealButtonClickPS.Play();

		//shrink buttons
		stealButton.Shrink();
	}
	
	/// <summary>
	/// Shrinks every button except the chosen one, waits half a second, then deactivates and resets
	/// all of them, the chosen one included.
	/// </summary>
	public IEnumerator HideStealButtons(int stealIslandIndex)
	{
		ShrinkStealButtons(stealIslandIndex);
		yield return new WaitForSeconds(0.5f);
		DisableStealButtons();
	}
	
	/// <summary>
	/// The same half-second shrink, then deactivate and reset, for a single button.
	/// </summary>
	public IEnumerator HideStealButton(int buttonIndex) {
		StealButton button = StealButtons[buttonIndex];

		button.Shrink();
		yield return new WaitForSeconds(0.5f);
		button.gameObject.SetActive(false);
		button.Reset();
	}
	
	private void ShrinkStealButtons(int stealIslandIndex) {
		for (int buttonIndex = 0; buttonIndex < StealButtons.Length; buttonIndex++) {
			var btn = StealButtons[buttonIndex];
			
			if (buttonIndex != stealIslandIndex) {
				btn.Shrink();
			}
		}
	}
	
	private void DisableStealButtons() {
		for (int buttonIndex = 0; buttonIndex < StealButtons.Length; buttonIndex++) {
			var btn = StealButtons[buttonIndex];
			
			btn.gameObject.SetActive(false);
			btn.Reset();
		}
	}

    /// <summary>
    /// Does nothing while the wheel spins, animates or has its button held. Otherwise input is
    /// locked while the side menu, draggable UI and map close, then released before the transition
    /// to the wheel, after which the store signal is dispatched.
    /// </summary>
    public IEnumerator ShowPremiumStore(InAppType inAppType, AnalyticsManager.ExtraData extraData, string callerButton, string promoData = null) {
        if (JellySingletonHolder<IWheel, Wheel>.Instance.IsSpinning ||
                    JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying() ||
                    JellySingletonHolder<IWheel, Wheel>.Instance.WheelButton.IsPressed) {
            yield break;
        }
        
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "ShowPremiumStore", false));
        var ui = JellyServiceLocator.MainMenuInterface;
        if (ui.IsSideMenuOpen) {
            ui.Close();
        }
        if (ui.IsDraggableUiOpen) {
            yield return StartCoroutine(ui.WaitDraggableSlideClose());
        }
        if (IslandMapPopup.IsOpen) {
            yield return StartCoroutine(CloseMap());
        }

        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        yield return StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));

        // callerButton must exactly name an OpenStoreButton member; Enum.Parse throws otherwise,
        // after the wheel transition has already run.
        var signalData = new ShowPremiumStoreSignalData {
            InAppType = inAppType,
            PromoPopupExtraData = promoData,
            StoreButtonId = extraData,
            ButtonUsedToOpenStore = (PremiumStoreAnalytics.OpenStoreButton) Enum.Parse(typeof (PremiumStoreAnalytics.OpenStoreButton), callerButton)
        };

        var showPremiumStoreSigClone = JellyServiceLocator.GameplayContext.GetInstance<ShowPremiumStoreSignal>();
        showPremiumStoreSigClone.Dispatch(signalData);
    }
    public void ShowCashPremiumStore(string callerButton)
    {
        StartCoroutine(ShowPremiumStore(InAppType.Cash, AnalyticsManager.ExtraData.GUI, callerButton));
	}
    
    public void ShowSpinPremiumStore(string callerButton)
    {
        StartCoroutine(ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.GUI, callerButton));
	}

    /// <summary>
    /// Picks the store from the server's upper_btn_store_type; a null or unknown value falls back
    /// to the cash store.
    /// </summary>
    public void PremiumStoreToShowOnOpen(string callerButton) {
        var loginResponse = LoginResponseContainer.LoginResponse;

        var storeToShow = loginResponse.Variables.upper_btn_store_type;
        switch (storeToShow)
        {
            case SPIN_STORE:
                ShowSpinPremiumStore(callerButton);
                break;
            case CASH_STORE:
                ShowCashPremiumStore(callerButton);
                break;
            default:
                ShowCashPremiumStore(callerButton);
                break;
        }
    }

    /// <summary>
    /// Shows the slot nav button pointing down at the slot right position; skipped if the button
    /// has been destroyed.
    /// </summary>
    public void ShowDailyBonusNavButton()
    {
        if (SlotNavButton != null) {
            SlotNavButton.Show(NavigationButton.Directions.Down, SlotNavRightPosition.position);
        }
    }

    public void ShowFacebookConnectedPopup(PopupTrigger popupTrigger)
    {
        StartCoroutine(FacebookConnectPopup.Show(FacebookConnect.ConnectPopupType.Connected, popupTrigger));
    }

    public void ShowFacebookDisconnectPopup()
    {
        JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.FacebookDisconnect);
    }

    /// <summary>
    /// Waits for the pirate shop fade, if the shop is shown, and then the map fold before calling
    /// back, so a caller resuming afterwards finds the map closed.
    /// </summary>
    public IEnumerator CloseMap(Action callback = null) {
        if (IslandMapPopup.IslandMap.PirateShop.IsVisible) {
            IslandMapPopup.IslandMap.PirateShop.Hide();
            yield return new WaitForSeconds(IslandMapPopup.IslandMap.PirateShop.HideFadeTime);
        }
        IslandMapPopup.IslandMap.Close();
        yield return new WaitForSeconds(IslandMapPopup.IslandMap.FoldingTime);
        if (callback != null) {
            callback();
        }
    }
    
    public void OnFacebookLike()
    {
        ExternalLinkManager.OpenFanPage();
	}

    public void VisitFanPage() {
        ExternalLinkManager.OpenFanPage();
    }
	
	/// <summary>
	/// Maps the caller id to an analytics tag: nofriends and profile have their own, and anything
	/// else is tagged Error. The side menu and draggable UI are closed before the invite popup
	/// shows.
	/// </summary>
	public void InviteFriends(string fromBtnStr)
	{
		AnalyticsManager.ExtraData extraData = AnalyticsManager.ExtraData.Error;
		
		if (fromBtnStr == "nofriends") {
			extraData = AnalyticsManager.ExtraData.NoFriendsInviteBtn;
		} else if (fromBtnStr == "profile") {
			extraData = AnalyticsManager.ExtraData.ProfileInviteBtn;
		}

        if (JellyServiceLocator.MainMenuInterface.IsSideMenuOpen) {
            JellyServiceLocator.MainMenuInterface.Close();
        }

        var darkbg = JellyServiceLocator.MainMenuInterface;
        if (darkbg.IsDraggableUiOpen) {
            // The slide-close is started but not awaited, so the invite popup begins at the same
            // time.
            StartCoroutine(darkbg.WaitDraggableSlideClose());
        }

        StartCoroutine(InvitePopup.Instance.Show(extraData));
	}

    /// <summary>
    /// The island shop tab is hidden only if it is showing.
    /// </summary>
    public void ShowFinalIslandMessage()
    {
        StartCoroutine(ActionPopupManager.Instance.ShowFinishedLastIsland(0, null));
        
        if (IslandShop.Instance.IsTabShowing) {
            StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(false));
        }
    }

    public void ShowOutOfSpins(PopupTrigger trigger = PopupTrigger.None) {
        StartCoroutine(MessagePopup.Show(global::MessagePopup.PopupType.OutOfSpins, false, trigger));
    }

    public void ShowOutOfCash(PopupTrigger trigger) {
        StartCoroutine(MessagePopup.Show(global::MessagePopup.PopupType.OutOfCash, false, trigger));
    }
    
    public void ShowOutOfCashTheft(NewsItem theft) {
        var popupManager = JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
        popupManager.ShowPopup(PopupNamesType.OutOfCashTheft, new OutOfCashTheftPopupData(theft));
    }

	/// <summary>
	/// Buys the first item of the out-of-spins package; the response comes back through
	/// OnPurchaseResponse, as it does for BuyCash.
	/// </summary>
	public void BuyOutOfSpinsItem() {
		var spinsPackage = LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage;
		JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(spinsPackage.Items[0].ID, InAppType.Spins, PurchaseTriggerType.Popup, "OutOfSpins", OnPurchaseResponse, true);
	}
	
	public void BuyCash()
	{
	    JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(JellySingletonHolder<ShopManager, ShopManager>.Instance.OutOfCashProduct.ID, InAppType.Cash, PurchaseTriggerType.Popup, "OutOfCash", OnPurchaseResponse, true);
    }

    /// <summary>
    /// Starts the shield at 70% scale, subscribes the tween handlers and tweens from 0 to 1;
    /// completion chains into HideShield and then OnShieldHideTweenComplete.
    /// </summary>
    public void ShowDefenseShield()
	{
	    DefenseShield.gameObject.SetActive(true);
        DefenseShield.scale = Vector3.one * 0.7f;
	    _valueToTween.OnValueChanged += OnShieldTweenChange;
        _valueToTween.OnTweenComplete += OnShieldTweenComplete;

	    _valueToTween.Play(0, 1, DefenseShieldShowHideTime, Easing.EaseType.Quintic);
    }

    public void ShowFirstTimeAvatarPopup(FirstTimeAvatarPayload firstTimeAvatarPayload)
    {
        PopupManager.ShowFirstTimeAvatarPopup(firstTimeAvatarPayload);
    }

    public void ShowNewAvatarPopup(PirateAvatarReceiveSequenceData sequenceData)
    {
        PopupManager.ShowNewAvatarPopup(sequenceData);
    }

    public void ShowDuplicateAvatarPopup(PirateAvatarReceiveSequenceData sequenceData)
    {
        PopupManager.ShowDuplicateAvatarPopup(sequenceData);
    }

    public void ShowAvatarEnterNamePopup()
    {
        IPopupManager popupManager = JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
        var emptyPayload = new EmptyPopupData(PopupExistsBehaviour.DontShowNew, PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.Transparent);
        popupManager.ShowPopup(PopupNamesType.AvatarEnterName, emptyPayload);
    }

    public void SendPromoDataReceivedSignal(PromotionalPopupData promotionalData, PromoPopupTriggerType trigger) {
        var signal = JellyServiceLocator.GameplayContext.GetInstance<PromoPopupDataReceivedSignal>();
        // The trigger is set on the signal before Dispatch, because Dispatch carries only the
        // promotional data.
        signal.Trigger = trigger;
        signal.Dispatch(promotionalData);
        PromotionalPopupTracelog(promotionalData);
    }

    public void PromotionalPopupTracelog(PromotionalPopupData promotionalData)
    {
        var promoTrace = string.Format("Promo Popup, ID: {0}, Promo Image URL: {1}, Promo Button URL: {2}",
            promotionalData.PromotionId, promotionalData.ContentImageURL, promotionalData.ActionButtonImageURL);
        JellyServiceLocator.TraceLogManager.WriteEntry(promoTrace, "Main");
    }

    public void ShowPromotionalIcon() {
        JellyServiceLocator.GameplayEventBus.ReportPromotinalNavButtonShowRequest();
    }

    public void HidePromotionalIcon() {
        JellyServiceLocator.GameplayEventBus.ReportPromotinalNavButtonHideRequest();
    }

    /// <summary>
    /// Shows at most one queued login item per call, in the order news, Facebook connected, invite,
    /// promotional, daily bonus, and only on the player's island view with no transition or wheel
    /// switch pending.
    /// </summary>
    public void ShowQueuedPopups()
    {
        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance  == null ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView)
        {
            return;
        }

        if (JellySingletonHolder<IWheel, Wheel>.Instance.IsPlayingSwitchAnimation ||
            JellySingletonHolder<IWheel, Wheel>.Instance.HasQueuedWheelSwitch)
        {
            return; // we want to wait for the animation of the wheel switch to end if the wheel was opened in island. 
        }

        // this is for first time login only
        if (LoginResponseContainer.AreNewsQueued) {
            // The flag is cleared before the checks, so if the news menu is missing or already
            // open the queued news is dropped.
            LoginResponseContainer.AreNewsQueued = false;
            
            if (JellySingletonHolder<NewsMenu, NewsMenu>.Instance == null ||
                JellySingletonHolder<NewsMenu, NewsMenu>.Instance.IsOpen)
            {
                return;
            }
            
            StartCoroutine(JellySingletonHolder<NewsMenu, NewsMenu>.Instance.Show());
        }
        else if (LoginResponseContainer.IsFacebookConnectedQueued) {
            AnalyticsManager.LogFbConnectEvent(AnalyticsManager.ComplexEventType.FB_Connect_User_Gave_Permissions, AnalyticsManager.ExtraData.PermissionsGranted);
            ShowFacebookConnectedPopup(PopupTrigger.LoginQueue);
            LoginResponseContainer.IsFacebookConnectedQueued = false;
            _showedFacebookConnected = true;
        }
        else if (LoginResponseContainer.ShowInvitePopup) {
            // As with news, the flag is cleared first, so a missing popup or one with everyone
            // invited drops the queued invite.
            LoginResponseContainer.ShowInvitePopup = false;
            
            if (JellySingletonHolder<InvitePopup, InvitePopup>.Instance == null || JellySingletonHolder<InvitePopup, InvitePopup>.Instance.DidInviteAll) {
                return;
            }

            AnalyticsManager.ExtraData extraData;
            if (_showedFacebookConnected) {
                _showedFacebookConnected = false;
                extraData = AnalyticsManager.ExtraData.AfterFacebookConnect;
            } else {
                extraData = AnalyticsManager.ExtraData.Login;
            }
            
            StartCoroutine(
                JellySingletonHolder<InvitePopup, InvitePopup>.Instance.Show(extraData)
            );
        }
        else if (LoginResponseContainer.IsPromotionalQueued) {
            LoginResponseContainer.IsPromotionalQueued = false;
            SendPromoDataReceivedSignal(LoginResponseContainer.LoginResponse.PromotionalData, PromoPopupTriggerType.Intro);
        }
        else {
            //need to only try and show after it will be the last queued, to avoid already reserved places
            ITopWoodBar woodBar = JellyServiceLocator.GameplayContext.GetInstance<ITopWoodBar>();
            IMainMenuInteractionInterface mainMenuInterface = JellyServiceLocator.MainMenuInterface;
            // The daily bonus stays queued while the wood bar or main menu is open, so a later
            // call can still show it.
            if (LoginResponseContainer.IsDailyBonusQueued && !woodBar.IsOpen && !mainMenuInterface.IsMenuOpened) {
                LoginResponseContainer.IsDailyBonusQueued = false;
                ShowDailyBonusNavButton();
            }
        }
    }

    private void OnShieldTweenComplete()
    {
        // Invoke takes the method name as a string, so renaming HideShield requires changing this
        // string too.
        Invoke("HideShield", DefenseShieldHideWaitTime);
    }

    private void HideShield()
    {
        
        // The reverse tween fades and shrinks the shield; the complete handler is swapped so that
        // the end of this tween deactivates the shield instead of scheduling another hide.
        _valueToTween.Play(1, 0, DefenseShieldShowHideTime, Easing.EaseType.Quintic);
        _valueToTween.OnTweenComplete -= OnShieldTweenComplete;
        _valueToTween.OnTweenComplete += OnShieldHideTweenComplete;
    }

    private void OnShieldHideTweenComplete()
    {
        // Both handlers are removed here, so the next ShowDefenseShield starts from a clean
        // subscription.
        _valueToTween.OnValueChanged -= OnShieldTweenChange;
        _valueToTween.OnTweenComplete -= OnShieldHideTweenComplete;
        
        DefenseShield.gameObject.SetActive(false);
    }
    private void OnShieldTweenChange(float currentValue)
    {
        // Example: a tween value of 0.5 gives a scale of 0.85 and half alpha.
        DefenseShield.scale = Vector3.Lerp(Vector3.one * 0.7f, Vector3.one, currentValue);
        DefenseShield.color = new Color(1, 1, 1, currentValue);
    }

    public override void Init() {
	}

    #endregion

    #region event handling

    /// <summary>
    /// Refreshes the island shop for the new island when the client reports an island change.
    /// </summary>
    private void UpdateShop(PlayerIsland island)
    {
        StartCoroutine(IslandShop.Instance.UpdateShop(island, false));
    }

    /// <summary>
    /// This transition and the two that follow are tagged with the DailyMiniPopup trigger.
    /// </summary>
    private void GoToSlotMachine()
    {
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.DailyMiniPopup));
    }

    private void GoToWheel() {
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.DailyMiniPopup));
    }

    private void GoToIsland() {
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.DailyMiniPopup));
    }

    /// <summary>
    /// MenuDragEnd handler: an opened menu hides the navigation buttons.
    /// </summary>
    public void HandleNavigationButtons(bool isMenuOpened)
    {
        if (isMenuOpened) {
            HideNavigationButtons();
        } else {
            ShowNavigationButtons();
        }
    }

    public void ShowNavigationButtons(bool isCompletedIsland = false)
    {
    }

    /// <summary>
    /// Each button shows at its completed-island position only if it still exists and the tutorial
    /// allows that swipe.
    /// </summary>
    private void ShowCompletedIslandNavigationButtons()
    {
        if (SlotNavButton != null && TutorialManager.Instance.CanFreeSwipe) {
            SlotNavButton.Show(NavigationButton.Directions.Down, CompleteSlotNavPosition.position);
        }

        if (WheelNavButton != null && TutorialManager.Instance.CanSwipeToWheel) {
            WheelNavButton.Show(NavigationButton.Directions.Left, CompleteWheelNavPosition.position);
        }
    }

    /// <summary>
    /// Only the slot and map buttons are hidden here; the flag records that the map button is
    /// hidden.
    /// </summary>
    public void HideNavigationButtons()
    {
        if (SlotNavButton != null) {
            SlotNavButton.Hide();
        }
        
        if (MapNavButton != null) {
            MapNavButton.Hide();
            _mapNavButtonHidden = true;
        }
    }

    public void ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType type, PopupTrigger popupTrigger)
    {
        StartCoroutine(FacebookConnectPopup.Show(type, popupTrigger));
    }

    #endregion

    #region helper methods

    /// <summary>
    /// Activates the object first, then returns the fade coroutine so callers can yield on it.
    /// </summary>
    public Coroutine FadeInFoundTalviVo() {
        FoundTalviVo.gameObject.SetActive(true);
        return StartCoroutine(FoundTalviVo.FadeIn());
    }

    public void HideFoundTalviVo() {
        FoundTalviVo.Hide();
        FoundTalviVo.gameObject.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Drops the client and event bus subscriptions and all OnSuccessfulIAP listeners when the
    /// manager is destroyed.
    /// </summary>
    protected override void OnDestroy() {
        UnsubscribeFromEvents();

        OnSuccessfulIAP = null;
    }

    private void UnsubscribeFromEvents() {
        CkmClient.OnServerResponse -= OnServerResponse;
        CkmClient.OnPlayerIslandChanged -= UpdateShop;
        JellyServiceLocator.GameplayEventBus.MenuDragEnd -= HandleNavigationButtons;
    }

    /// <summary>
    /// Resolved through the service locator on each access, so subscribing and unsubscribing act on
    /// the client registered at that moment.
    /// </summary>
    private CKMClient CkmClient{
        get { return JellyServiceLocator.CkmClient;}
    }

}
