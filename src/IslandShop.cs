/*
 * Drives the island shop drawer: a tab that slides out to show a 5 by 5 grid of island items, with
 * one row per item type and one column per upgrade level. Init hooks the drag callbacks, Start
 * wires game events and parks the tab off-screen, and SetIslandShopVisibility slides the tab in or
 * out. UpdateShop builds the grid once, then sets each cell's state and price from a PlayerIsland
 * and counts affordable upgrades for the notification badge. Wheel, slot and gold-claim events
 * re-send that count. Input is limited to GUI for as long as the drawer is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Framework.Services;
using PirateKings.GUI;
using PirateKings.Input;
using UnityEngine;

public class IslandShop : JellySingleton<IslandShop, IslandShop>
{
    /// <summary>
    /// Turned from 0 to OpenArrowRotation degrees about -z as the drawer slides (see
    /// OnUpdateSlide).
    /// </summary>
    public Transform Arrow;
    public ShopItem FirstItem;
    public Vector3 FirstItemPosition;
    public float ItemHorizontalSpacing;
    public Texture2D ItemPlaceholder;
    public float ItemVerticalSpacing;
    public ShopItem ShopItemPrefab;
    public ShopLine ShopLinePrefab;
    public float SlideBarTime = 0.5f;
    public Easing.EaseType SliderBarEase = Easing.EaseType.InOutSin;
    public GameObject TopBar;
    private const float OpenArrowRotation = 180f;
    private const float ClosedArrowRotation = 0f;
    /// <summary>
    /// Used in OnSlideComplete to limit input to GUI while the drawer is open; the returned handle
    /// is kept in _shopIslandShowInputLock for the unlock.
    /// </summary>
    private readonly InputLockRequest _shopIslandShowLockRequest = new InputLockRequest(InputMode.GuiOnly, "IslandShop", "shop island show", false);

    /// <summary>
    /// Keyed by IslandItemType. Each array holds the five level cells, with index 0 being item
    /// level 1. InitIslandShop fills it once.
    /// </summary>
    private readonly Dictionary<IslandItemType, ShopItem[]> _items = new Dictionary<IslandItemType, ShopItem[]>(5);
    /// <summary>
    /// Per-level x and y scale of the item graphic, growing from level 1 to level 5.
    /// </summary>
    private readonly int[] _itemsScales = {10, 13, 15, 17, 20};
    /// <summary>
    /// Row order of the grid: row n shows the IslandItemType whose value is element n. During the
    /// fake shop, tutorialItemNames in InitIslandShop replaces it.
    /// </summary>
    private readonly int[] _shopItemsOrder = {1, 2, 4, 3, 0};
    private Quaternion _fullArrowRotation;
    private Vector3 _initialPosition;
    private bool _isInit;
    /// <summary>
    /// Together with _latestIslandImage, this lets UpdateShop skip work when neither the island nor
    /// the cash has changed.
    /// </summary>
    private int _lastCashSnapshot;
    private PlayerIsland _latestIslandImage;
    /// <summary>
    /// UpdateShop sets these when a slot or wheel spin is running. The badge count is then reported
    /// from OnFinishSlotSpin or OnFinishSpin once the spin ends.
    /// </summary>
    private bool _needUpdateAfterSlotSpin;
    private bool _needUpdateAfterSpin;
    /// <summary>
    /// Level whose sprite collection is in use. Because it starts at 1, the first update of a
    /// level-1 island loads no bundle and passes a null sprite collection to SetItem.
    /// </summary>
    private int _currentLevel = 1;

    private Quaternion _zeroArrowRotation;

    private InputLockObject _shopIslandShowInputLock;

    public DraggbleUI DraggbleUI { get; private set; }
    public int NotificationCount { get; private set; }
    public bool IsTabShowing { get; private set; }
    public bool IsBuyingItem { get; private set; }
    
    public override void Init()
    {
        // Captured before Start moves the tab 100 units down, so this is the shown position used
        // by SetIslandShopVisibility.
        _initialPosition = transform.localPosition;
        DraggbleUI = GetComponent<DraggbleUI>();
        DraggbleUI.OnUpdateSlide += OnUpdateSlide;
        DraggbleUI.OnSlideFinish += OnSlideComplete;

        JellyServiceLocator.AndroidInput.OnCloseMenu += GotCloseEvent;

        _zeroArrowRotation = Quaternion.Euler(Vector3.zero);
        // Euler of (0,0,-180): the arrow turned half a circle, matching a fully open drawer.
        _fullArrowRotation = Quaternion.Euler(Vector3.back*OpenArrowRotation);
    }

    private void SideMainMenuOpenStart(PirateKings.GUI.MainMenu.MainMenuStateType mainMenuStateType)
    { // whenever main menu is opening, we make sure that island shop closes
        // Acts only in the own-island view. This handler is also hooked to SideMenuOpened, so it
        // runs both when opening starts and when it ends.
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
        {            
            // Closing the drawer here; SetIslandShopVisibility also waits for it to finish closing
            // before moving the tab away.
            DraggbleUI.Slide(false);
            StartCoroutine(SetIslandShopVisibility(false));
        }
    }

    private void SideMainMenuCloseStart(PirateKings.GUI.MainMenu.MainMenuStateType mainMenuStateType)
    { // whenever main menu is closing, we make sure that island shop is visible, but do not open it i.e. do not slide it out
        // The tab comes back only if no finish-island sequence is playing, the tab is not already
        // showing, and the reported state is Open. This handler also receives SideMenuClosed.
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView &&
            !FinishIslandTreasure.Instance.IsPlaying && !IsTabShowing && mainMenuStateType == PirateKings.GUI.MainMenu.MainMenuStateType.Open)
        {            
            StartCoroutine(SetIslandShopVisibility(true));
        }
    }

    /// <summary>
    ///     Handles closing event - this is necessary on Android, to ensure that we are not moving away from screen
    ///     by clicking Android's back button. In such case we should just hide this draggable.
    /// </summary>
    /// <returns><c>false</c> if event was not handled and must be handled upstream as usual.</returns>
    private bool GotCloseEvent()
    {
        if (!DraggbleUI.IsOpen || TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeFirstItemBought)
        { // when shop is not open or it is in this tutorial state, then default behavior should be followed
            return false;
        }
        DraggbleUI.Slide(false); // close window
        return true; // we needed to handle that event yourselves, so it was handled
    }

    private void OnSlideComplete(bool isShopOpen)
    {
        TutorialManager.Instance.OnShopOpenStateChange(isShopOpen);
        if (isShopOpen)
        {
            // Input stays limited to GUI for as long as the drawer is open; the handle is released
            // in the close branch below.
            _shopIslandShowInputLock = JellyServiceLocator.InputManager.LockInput(_shopIslandShowLockRequest);
        }
        else
        {
            JellyServiceLocator.InputManager.UnlockInput(_shopIslandShowInputLock);
        }
        if (isShopOpen && TutorialManager.Instance.InTutorial)
        {
            // In the tutorial step before the first purchase, dragging is switched off once the
            // shop is open, so the player cannot slide it shut before buying.
            DraggbleUI.enabled =
                TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.BeforeFirstItemBought;
        }
    }

    private void OnUpdateSlide(float f)
    {
        var mainMenuInterface = JellyServiceLocator.MainMenuInterface;
        // The name and finish-island panels are switched only when no transition is running and no
        // other draggable main-menu panel is open.
        if (!TransitionManager.Instance.IsTransitioning && !mainMenuInterface.IsDraggableUiOpen)
        {
            // A progress below 0.01 counts as fully closed. The finish-island panel shows if the
            // island is complete; otherwise the island name view shows.
            if (Math.Abs(DraggbleUI.CurrentSlideProgress) < 0.01f)
            {
                if (IslandManager.Instance.CheckIslandCompletion())
                {
                    GUIManager.Instance.ShowFinishIsland();
                }
                else if (!IslandNameView.Instance.IsOpen)
                {
                    StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
                }

                if (mainMenuInterface.IsDraggableUiOpen && IsTabShowing)
                {
                    StartCoroutine(SetIslandShopVisibility(false));
                }
            }
            else if (DraggbleUI.CurrentSlideProgress > 0f)
            {
                if (GUIManager.Instance.FinishedIsland.IsVisible)
                {
                    GUIManager.Instance.HideFinishIsland();
                }

                if (IslandNameView.Instance.IsOpen)
                {
                    IslandNameView.Instance.Hide(false);
                }
            }
        }
        // Quaternion.Lerp clamps progress to 0..1; at 0.5 the arrow is turned 90 degrees about -z.
        Arrow.rotation = Quaternion.Lerp(_zeroArrowRotation, _fullArrowRotation, DraggbleUI.CurrentSlideProgress);
    }

    private void Start()
    {
        // Without an initialized game manager, nothing is subscribed and the tab stays where the
        // scene put it.
        if (!GameManager.Instance.IsInit)
            return;

        JellyServiceLocator.CkmClient.OnPlayerStateChanged += UpdateShopCurrent;
        Wheel.Instance.OnFinishSpin += OnFinishSpin;
        SlotMachine.Instance.OnFinishSpin += OnFinishSlotSpin;
        IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimGoldSuccess;

        SubscribeToMainMenuEvents();

        // Parks the tab 100 units below its shown position and deactivates it.
        // SetIslandShopVisibility only tweens while the object is active.
        transform.localPosition = _initialPosition + Vector3.down*100f;
        gameObject.SetActive(false);
    }

    private void SubscribeToMainMenuEvents()
    {
        // Removing each handler before adding it keeps every handler subscribed once, even if this
        // runs again.
        JellyServiceLocator.MainMenuInterface.SideMenuOpenStart -= SideMainMenuOpenStart;
        JellyServiceLocator.MainMenuInterface.SideMenuCloseStart -= SideMainMenuCloseStart;
        JellyServiceLocator.MainMenuInterface.SideMenuClosed -= SideMainMenuCloseStart;
        JellyServiceLocator.MainMenuInterface.SideMenuOpened -= SideMainMenuOpenStart;

        JellyServiceLocator.MainMenuInterface.SideMenuOpenStart += SideMainMenuOpenStart;
        JellyServiceLocator.MainMenuInterface.SideMenuCloseStart += SideMainMenuCloseStart;
        JellyServiceLocator.MainMenuInterface.SideMenuClosed += SideMainMenuCloseStart;
        JellyServiceLocator.MainMenuInterface.SideMenuOpened += SideMainMenuOpenStart;
    }

    private void OnClaimGoldSuccess(int amount)
    {
        // Re-sends the badge count last computed by UpdateShop; the count is not recomputed here.
        JellyServiceLocator.GameplayEventBus.ReportAvailableShopItemsCountChanged(NotificationCount);
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        // Sends only if UpdateShop held back its report because the wheel was spinning.
        if (_needUpdateAfterSpin)
        {
            JellyServiceLocator.GameplayEventBus.ReportAvailableShopItemsCountChanged(NotificationCount);
        }
    }

    private void OnFinishSlotSpin()
    {
        if (_needUpdateAfterSlotSpin)
        {
            JellyServiceLocator.GameplayEventBus.ReportAvailableShopItemsCountChanged(NotificationCount);
        }
    }


    private void UpdateShopCurrent(Player player)
    {        
        // Reruns UpdateShop for the last island seen; its early exit lets this through only if the
        // island no longer compares equal or the cash has changed. It runs on the coroutine
        // service because this behaviour cannot start coroutines while its object is inactive.
        JellyServiceLocator.CoroutineService.StartCoroutine(UpdateShop(_latestIslandImage, true));
    }


    public IEnumerator SetIslandShopVisibility(bool show)
    {
        // Showing needs the tutorial to allow the shop. If it does not, a show request falls
        // through to the hiding branch below. After the final island is finished, showing exits
        // with nothing changed.
        if (show && TutorialManager.Instance.ShowShop)
        {
            if (IslandManager.Instance.DidFinishMaxIsland)
            {
                yield break;
            }
            GetComponent<Collider> ().enabled = true;
            IsTabShowing = true;

            // While the object is inactive, only the flag and the collider change; the position is
            // not tweened.
            if (gameObject.activeSelf)
            {
                Vector3JellyTween.Play<MoveTween> (gameObject, _initialPosition, SlideBarTime, SliderBarEase, 0f, true);
            }
        }
        else
        {
            IsTabShowing = false;
            GetComponent<Collider> ().enabled = false;
            if (gameObject.activeSelf)
            {
                if (DraggbleUI.IsOpen)
                {
                    // An open drawer is allowed to finish closing before the tab slides away.
                    yield return StartCoroutine (DraggbleUI.WaitSlideClose ());
                }

                // Same 100-unit offset that Start uses.
                Vector3JellyTween.Play<MoveTween> (gameObject, _initialPosition + Vector3.down * 100f, SlideBarTime,
                                                   SliderBarEase, 0f,
                                                   true);
            }
        }
    }

    private void InitIslandShop()
    {
        // Runs once, so the row order picked on the first call (tutorial or normal) is kept for
        // the life of the shop.
        if (_isInit)
        {
            return;
        }
        var scale = Vector3.one;
        var tutorialItemNames = new[] {2, 0, 1, 3, 4};

        for (var itemId = 0; itemId < 5; itemId++)
        {
            // During the fake shop, row itemId takes its type from tutorialItemNames; otherwise it
            // takes it from _shopItemsOrder.
            var type = (IslandItemType) (TutorialManager.Instance.ShowFakeShop
                ? tutorialItemNames[itemId]
                : _shopItemsOrder[itemId]);
            var shopLine = Instantiate(ShopLinePrefab);
            shopLine.transform.parent = transform;
            // Rows stack downward, ItemVerticalSpacing apart.
            shopLine.transform.localPosition = FirstItemPosition + ItemVerticalSpacing*Vector3.down*itemId;
            shopLine.SetIcon(type);

            _items.Add(type, new ShopItem[5]);
            float itemX = 0, itemK = 0;
            for (var levelId = 0; levelId < 5; levelId++)
            {
                var item = Instantiate(ShopItemPrefab);
                item.transform.parent = shopLine.transform;
                // Column gaps widen with level by factors 0.8, 0.9, 1.0 and 1.1 of
                // ItemHorizontalSpacing. With a spacing of 10, the items sit at x 20, 28, 37, 47
                // and 58.
                item.transform.localPosition = Vector3.right*(20 + itemX);
                itemK = (levelId - 2) * 0.1f;
                itemX += ItemHorizontalSpacing * (1 + itemK);
                
                // Only x and y are scaled; z stays 1.
                scale.x = scale.y = _itemsScales[levelId];
                item.Item.transform.localScale = scale;
                _items[type][levelId] = item;
            }
        }

        _isInit = true;
    }

    public void SetItemDirections()
    {
        foreach (var itemsArray in _items.Values)
        {
            for (int i = 0; i < itemsArray.Length; i++)
            {
                ShopItem item = itemsArray[i];
                // The level passed is i + 1, because index 0 holds level 1. A negative Scale on
                // the island placement mirrors the shop item by negating x; otherwise x is forced
                // positive with Abs.
                var itemPosition = IslandManager.Instance.PlayerIsland.GetItemPosition(item.IslandItemType, i + 1);
                if (itemPosition != null && itemPosition.Scale < 0)
                {
                    var scale = item.Item.scale;
                    scale.x = -scale.x;
                    item.Item.scale = scale;
                }
                else
                {
                    var scale = item.Item.scale;
                    scale.Set(Mathf.Abs(item.Item.scale.x), item.Item.scale.y, item.Item.scale.z);
                    item.Item.scale = scale;
                }
            }
        }
    }

    public ShopItem ReturnItem(IslandItemType itemType, int id)
    {
        // itemType must already be a key, which happens once UpdateShop has built the grid;
        // otherwise the dictionary throws KeyNotFoundException. id is the zero-based level index,
        // 0 to 4.
        return _items[itemType][id];
    }

    public IEnumerator UpdateShop(PlayerIsland island, bool updateOnlyCurrent)
    {
        // Stops if this component or its object is gone, if the island is null, or if the island
        // compares equal to the last one and the cash is unchanged. Because && binds tighter than
        // ||, the last two conditions count only together.
        if (!this || !gameObject || gameObject == null || island == null ||
            island.CompareTo(_latestIslandImage) == 0 &&
            _lastCashSnapshot == JellyServiceLocator.CkmClient.LatestPlayerImage.Cash)
        {
            yield break;
        }

        InitIslandShop();
        _latestIslandImage = island;
        _lastCashSnapshot = JellyServiceLocator.CkmClient.LatestPlayerImage.Cash;
        
        var changedSpriteCollection = false;
        tk2dSpriteCollectionData spriteCollectionData = null;
        // A new island level needs that level's item sprites, so the bundle is loaded through the
        // resource manager and every cell is refreshed, not only the current ones.
        if (_currentLevel != island.Level)
        {
            _currentLevel = island.Level;
            ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
            ResourceManager resourceManager = JellyServiceLocator.ResourceManager;

            IslandBundlePackage bundlePackage = null;
            yield return coroutineService.StartCoroutine(resourceManager.GetIslandData<IslandBundlePackage>(_currentLevel, package =>
            {
                bundlePackage = package;
            }));
            
            spriteCollectionData = bundlePackage.IslandItemsSprites;
            updateOnlyCurrent = false;
            changedSpriteCollection = true;
        }
        
        // Recounted from zero on every pass, including partial ones.
        NotificationCount = 0;

        for (var itemId = 0; itemId < 5; itemId++)
        {
            // Cells are looked up by type here, so the row order chosen in InitIslandShop does not
            // matter.
            var itemType = (IslandItemType) itemId;
            for (var levelId = 0; levelId < 5; levelId++)
            {
                var item = _items[itemType][levelId];
                if (item == null)
                {
                    continue;
                }
                var itemLevel = levelId + 1;
                var itemData = island[itemType];
                if (itemData == null)
                {
                    continue;
                }
                ShopItem.ShopItemState state;
                // Worked cases: if the island item is at level 2 and not damaged, levels 1-2 are
                // Owned, 3 is Current and 4-5 are Locked. If the same item is damaged, level 1 is
                // Owned, 2 is Damaged and 3-5 are Locked. At level 0, level 1 is Current and the
                // rest are Locked. In the fake shop, every type but Ships is Locked.
                if (TutorialManager.Instance.ShowFakeShop && itemType != IslandItemType.Ships)
                {
                    state = ShopItem.ShopItemState.Locked;
                }
                else if (itemData.Level >= itemLevel)
                {
                    if (itemData.Level == itemLevel && itemData.IsDamaged)
                    {
                        state = ShopItem.ShopItemState.Damaged;
                    }
                    else
                    {
                        state = ShopItem.ShopItemState.Owned;
                    }
                }
                else if (itemData.IsDamaged == false && itemLevel == itemData.Level + 1 ||
                         itemData.Level == 0 && itemLevel == 1)
                {
                    state = ShopItem.ShopItemState.Current;
                }
                else
                {
                    state = ShopItem.ShopItemState.Locked;
                }
                // A partial update skips Owned and Locked cells and leaves them as last set.
                if (updateOnlyCurrent && state != ShopItem.ShopItemState.Current && state != ShopItem.ShopItemState.Damaged)
                {
                    continue;
                }
                var price = IslandManager.GetItemPrice(island.Level, itemType, itemLevel);
                item.SetItem(itemType, itemLevel, state, price, spriteCollectionData);
                // The badge counts only Current or Damaged cells whose price fits the player's
                // latest cash.
                if (state == ShopItem.ShopItemState.Current || state == ShopItem.ShopItemState.Damaged)
                {
                    if (price <= JellyServiceLocator.CkmClient.LatestPlayerImage.Cash)
                    {
                        NotificationCount++;
                    }
                }
            }
        }

        // The count is reported right away only when neither the wheel nor the slot machine is
        // spinning; otherwise the report waits for the matching finish-spin handler.
        _needUpdateAfterSpin = Wheel.Instance.WheelButton.IsSpinning;
        _needUpdateAfterSlotSpin = SlotMachine.Instance.IsSpinning;
        if (!_needUpdateAfterSpin && !_needUpdateAfterSlotSpin)
        {
            JellyServiceLocator.GameplayEventBus.ReportAvailableShopItemsCountChanged(NotificationCount);
        }

        if (changedSpriteCollection)
        {
            // Releases assets that are no longer referenced after the sprite collection swap.
            Resources.UnloadUnusedAssets();
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Editor preview drawn while the object is selected: a placeholder texture at each of the
        // 25 cells, placed from FirstItemPosition by the two spacings.
        for (var itemId = 0; itemId < 5; itemId++)
        {
            for (var levelId = 0; levelId < 5; levelId++)
            {
                var position = FirstItemPosition + transform.position + ItemHorizontalSpacing*Vector3.right*levelId +
                               ItemVerticalSpacing*Vector3.down*itemId;
                Gizmos.DrawGUITexture(
                    new Rect(position.x, position.y, ItemPlaceholder.width, ItemPlaceholder.height), ItemPlaceholder);
            }
        }
    }

    public int GetItemBalance()
    {
        // Returns -1 when no island has been passed to UpdateShop yet.
        if (_latestIslandImage != null)
        {
            return _latestIslandImage.GetItemBalance();
        }
        return -1;
    }
}
