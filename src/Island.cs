using System;
using System.Collections;
using MideRel;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Input;
using UnityEngine;

/// <summary>
/// An island in the world: the player's own, the one attacked or viewed, or one of the three raid
/// islands. It holds the five item slots (by IslandItemType), places them from the island's layout,
/// and for the player's island builds and repairs items through the server.
/// </summary>
public class Island : MonoBehaviour
{
    public enum IslandType
    {
        MyIsland,
        ViewIsland,
        AttackIsland,
        StealIsland
    }

    #region Scene references

    public IslandType Type;
    /// <summary>
    /// The item slots, indexed by IslandItemType. Empty slots are looked up among the children.
    /// </summary>
    public ItemContainerBase[] Items = new ItemContainerBase[5];
    public BuildingAnimation BuildingAnimation;
    public Shield Shield;
    public IslandCash Cash;
    public PlayerAvatar Avatar;
    public Renderer Flag;
    public Animation FlagAnimation;
    public string FlagDownAnimationName = "Flag Down";
    public GameObject ShallowWater;
    public ParticleSystem Waves;
    public ParticleSystem WaterRipples;
    public ParticleSystem StealParticles;
    public Renderer Ground;

    public float SinkDepth = 10f;
    public float SinkTime = 1f;
    public float SailDistance = 60f;
    public float SailTime = 1f;

    #endregion

    private Vector3 _restPosition;
    private Vector3 _flagRestPosition;
    private bool _didStoreRest;
    private bool _isLoading;
    private bool _isBuilding;
    private InputLockObject _buildLock;

    /// <summary>
    /// The highest island: the built-in islands plus the downloadable ones the login listed.
    /// </summary>
    public static int MaxIslandLevel
    {
        get
        {
            var login = LoginResponseContainer.LoginResponse;
            var downloadable = login == null || login.WorldVersions == null ? 0 : login.WorldVersions.Count;
            return ResourceManager.BUILT_IN_ISLANDS_NUMBER + downloadable;
        }
    }

    /// <summary>
    /// The island state shown; set by SetItems (and by IslandManager for the player's island).
    /// </summary>
    public PlayerIsland IslandObject { get; set; }

    /// <summary>
    /// The layout of the shown level; null until a level has loaded.
    /// </summary>
    public IslandData IslandData { get; private set; }

    /// <summary>
    /// The shown level; 0 before any island was set.
    /// </summary>
    public int CurrentLevel
    {
        get { return IslandObject == null ? 0 : IslandObject.Level; }
    }

    public bool HasItems
    {
        get
        {
            if (IslandObject == null)
            {
                return false;
            }
            foreach (var item in IslandObject)
            {
                if (item != null && item.Level > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public ItemContainerBase this[IslandItemType type]
    {
        get
        {
            var index = (int)type;
            if (Items == null || Items.Length <= index || Items[index] == null)
            {
                FindItemContainers();
            }
            return Items[index];
        }
    }

    private void Awake()
    {
        StoreRestPositions();
    }

    private void StoreRestPositions()
    {
        if (_didStoreRest)
        {
            return;
        }
        _didStoreRest = true;
        _restPosition = transform.localPosition;
        if (Flag != null)
        {
            _flagRestPosition = Flag.transform.localPosition;
        }
    }

    private void FindItemContainers()
    {
        if (Items == null || Items.Length < 5)
        {
            var items = new ItemContainerBase[5];
            if (Items != null)
            {
                Array.Copy(Items, items, Items.Length);
            }
            Items = items;
        }
        foreach (var container in GetComponentsInChildren<ItemContainerBase>(true))
        {
            var index = (int)container.ItemType;
            if (index >= 0 && index < Items.Length && Items[index] == null)
            {
                Items[index] = container;
            }
        }
    }

    #region Items

    /// <summary>
    /// Coroutine: loads the island's level (layout, ground, item sprites), then puts every item at
    /// its level and state. onLoaded gets this island, then endCallback runs.
    /// </summary>
    public IEnumerator SetItems(PlayerIsland island, Action<Island> onLoaded = null, Action endCallback = null)
    {
        if (island == null)
        {
            yield break;
        }
        StoreRestPositions();
        _isLoading = true;
        var levelChanged = IslandData == null || IslandData.Level != island.Level || CurrentLevel != island.Level;
        IslandObject = island;

        if (levelChanged)
        {
            IslandBundlePackage package = null;
            yield return JellyServiceLocator.ResourceManager.GetIslandData<IslandBundlePackage>(island.Level, p => package = p);
            IslandData = package == null || package.IslandData == null ? new IslandData() : package.IslandData;
            IslandData.Level = island.Level;
            if (Ground != null && package != null && package.IslandSkin != null)
            {
                Ground.material.mainTexture = package.IslandSkin;
            }
        }

        // The island may have changed again while its level loaded; the latest one is placed.
        island = IslandObject;
        foreach (IslandItemType type in Enum.GetValues(typeof(IslandItemType)))
        {
            var item = island[type];
            var container = this[type];
            if (item != null && container != null)
            {
                container.SetItem(item, Type, GetItemPosition(type, item.Level));
            }
        }
        _isLoading = false;

        if (Type == IslandType.MyIsland || Type == IslandType.ViewIsland)
        {
            Debugger.Log(string.Format("{6} island {0}: animal {1}, statue {2}, building {3}, tree {4}, ship {5}",
                island.Level, Describe(island.Animal), Describe(island.Artifact), Describe(island.Building),
                Describe(island.Nature), Describe(island.Ship), Type == IslandType.MyIsland ? "My" : "Viewed"));
        }

        if (onLoaded != null)
        {
            onLoaded(this);
        }
        if (endCallback != null)
        {
            endCallback();
        }
    }

    private static string Describe(IslandItem item)
    {
        if (item == null)
        {
            return "-";
        }
        return item.IsDamaged ? item.Level + " (damaged)" : item.Level.ToString();
    }

    /// <summary>
    /// Where the item stands at the level, or null when the layout has no such place.
    /// </summary>
    public IslandItemPosition GetItemPosition(IslandItemType type, int level)
    {
        return IslandData == null ? null : IslandData.GetItemPosition(type, level);
    }

    /// <summary>
    /// 1 once the shown level is downloaded and its items are placed.
    /// </summary>
    public float GetIslandLoadProgress()
    {
        var progress = JellyServiceLocator.ResourceManager.GetIslandLoadProgress(CurrentLevel);
        return _isLoading ? Mathf.Min(progress, 0.99f) : progress;
    }

    public void ClearTextures()
    {
        IslandData = null;
        if (Ground != null)
        {
            Ground.material.mainTexture = null;
        }
    }

    #endregion

    #region Build and repair

    /// <summary>
    /// Builds the next level of the item, or repairs it at half price when damaged. Too little cash
    /// is refused here, before asking the server.
    /// </summary>
    public void TryBuildingItem(IslandItemType type, bool isDamaged)
    {
        if (_isBuilding || IslandObject == null || IslandObject[type] == null)
        {
            return;
        }
        var item = IslandObject[type];
        if (!isDamaged && item.Level >= IslandManager.ITEM_MAX_LEVEL)
        {
            return;
        }

        var level = isDamaged ? item.Level : item.Level + 1;
        var price = IslandManager.GetItemPrice(IslandObject.Level, type, level);
        if (isDamaged)
        {
            price = (int)(price * 0.5f);
        }

        var ckmClient = JellyServiceLocator.CkmClient;
        var cash = ckmClient.LatestPlayerImage.Cash;
        if (price > cash)
        {
            Debugger.Log(string.Format("Not enough cash to {0} the {1}: {2:N0} needed, {3:N0} held",
                isDamaged ? "repair" : "build", IslandItemNameConverter.GetItemName(type), price, cash));
            // The shop picks the out-of-cash pack for the shortfall (and plays the not-enough-cash sound).
            ShopManager.Instance.CheckPurchaseResponse(new BaseServerResponse { ErrorCode = ErrorCodeType.PlayerNotEnoughCash }, price - cash, PopupTrigger.None);
            return;
        }

        _isBuilding = true;
        _buildLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Build island item", false));
        Action<BuildResponse> callback = response => OnBuildResponse(response, type, isDamaged, level, price);
        if (isDamaged)
        {
            ckmClient.RepairIslandItem(type, callback);
        }
        else
        {
            ckmClient.UpgradeIslandItem(type, callback);
        }
    }

    private void OnBuildResponse(BuildResponse response, IslandItemType type, bool isRepair, int level, int price)
    {
        _isBuilding = false;
        JellyServiceLocator.InputManager.UnlockInput(_buildLock);
        var ckmClient = JellyServiceLocator.CkmClient;
        var cashNeeded = price - ckmClient.LatestPlayerImage.Cash;
        if (!ShopManager.Instance.CheckPurchaseResponse(response, cashNeeded, PopupTrigger.None))
        {
            Debugger.Log(string.Format("The server refused to {0} the {1}: {2}", isRepair ? "repair" : "build",
                IslandItemNameConverter.GetItemName(type), response == null ? "no answer" : response.ErrorCode.ToString()));
            return;
        }

        var spent = response.CashSpent > 0 ? response.CashSpent : price;
        var cash = ckmClient.LatestPlayerImage.Cash;
        Debugger.Log(string.Format("{0} the {1} (level {2}) on island {3} for {4:N0}; cash left {5:N0}",
            isRepair ? "Repaired" : "Built", IslandItemNameConverter.GetItemName(type), level, CurrentLevel, spent, cash));
        GUIManager.Instance.UpdateCash(cash);
        AchievementManager.OnBuyItem(spent);
        AnalyticsManager.LogBuyRepairItem(CurrentLevel, type, level, ItemContainerBase.GetItemName(type, level, false), isRepair,
            TutorialManager.Instance.InTutorial, level == 1, spent, IslandObject == null ? string.Empty : IslandObject.GetItemBalance().ToString());

        var container = this[type];
        if (container != null && BuildingAnimation != null)
        {
            BuildingAnimation.Play(container, isRepair);
        }

        if (IslandManager.Instance.CheckIslandCompletion(IslandObject))
        {
            Debugger.Log(string.Format("Island {0} is complete: every item is at level {1}", CurrentLevel, IslandManager.ITEM_MAX_LEVEL));
            StartCoroutine(ShowFinishIslandWhenShopCloses());
        }
    }

    private IEnumerator ShowFinishIslandWhenShopCloses()
    {
        var waitUntil = Time.time + 3f;
        while (IslandShop.Instance.DraggbleUI != null && IslandShop.Instance.DraggbleUI.IsOpen && Time.time < waitUntil)
        {
            yield return null;
        }
        GUIManager.Instance.ShowFinishIsland();
    }

    /// <summary>
    /// Collects every star still bouncing over the island; immediate collection skips the flight.
    /// </summary>
    public void CollectAllStars(bool animate)
    {
        if (BuildingAnimation == null || BuildingAnimation.Star == null || !BuildingAnimation.Star.gameObject.activeSelf)
        {
            return;
        }
        if (animate)
        {
            BuildingAnimation.Star.CollectStar();
        }
        else
        {
            BuildingAnimation.Star.Remove();
            GUIManager.Instance.UpdateStars();
        }
    }

    #endregion

    #region Flag

    public void SetFlag(byte flag)
    {
        if (Avatar != null)
        {
            Avatar.SetFlag(flag);
        }
    }

    public void SetFlag(Texture2D flagTexture)
    {
        if (Flag != null)
        {
            Flag.material.mainTexture = flagTexture;
        }
    }

    public void InitializeFlag(bool visible)
    {
        if (Flag != null)
        {
            Flag.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Raises the flag over a newly reached island.
    /// </summary>
    public void ShowFlag()
    {
        if (Flag == null)
        {
            return;
        }
        Flag.gameObject.SetActive(true);
        if (FlagAnimation != null && FlagAnimation[FlagDownAnimationName] != null)
        {
            FlagAnimation.Play(FlagDownAnimationName);
        }
    }

    public void ResetFlagPosition()
    {
        if (Flag != null)
        {
            Flag.transform.localPosition = _flagRestPosition;
        }
    }

    #endregion

    #region Movement and water

    /// <summary>
    /// Lowers the island under the sea, at once or over time seconds.
    /// </summary>
    public void SinkIsland(bool immediate, float time = -1f)
    {
        StoreRestPositions();
        if (!immediate)
        {
            Debugger.Log(string.Format("{0} {1} sinks", Type, name));
        }
        var sunk = _restPosition + Vector3.down * SinkDepth;
        MoveTo(sunk, immediate ? 0f : (time < 0 ? SinkTime : time));
    }

    /// <summary>
    /// Brings the island back to its place, at once or with the rise.
    /// </summary>
    public void ReturnIsland(bool immediate)
    {
        StoreRestPositions();
        gameObject.SetActive(true);
        MoveTo(_restPosition, immediate ? 0f : SinkTime);
    }

    /// <summary>
    /// Sails the island out of view (away) or back to its place.
    /// </summary>
    public void MoveIsland(bool away)
    {
        StoreRestPositions();
        MoveTo(away ? _restPosition + Vector3.left * SailDistance : _restPosition, SailTime);
    }

    private void MoveTo(Vector3 target, float time)
    {
        if (time <= 0f || !gameObject.activeInHierarchy)
        {
            transform.localPosition = target;
            return;
        }
        Vector3JellyTween.Play<MoveTween>(gameObject, target, time, Easing.EaseType.EaseInOutSine, 0f, true);
    }

    public void HideWaves()
    {
        if (Waves != null)
        {
            Waves.Stop();
        }
        if (ShallowWater != null)
        {
            ShallowWater.SetActive(false);
        }
    }

    public void PlayWaterRipples()
    {
        if (WaterRipples != null)
        {
            WaterRipples.Play();
        }
    }

    #endregion

    #region Owner and effects

    public void ShowAvatar(SimplePlayer owner, bool isTalviVo, bool showName = true)
    {
        if (Avatar != null && owner != null)
        {
            LogOwner(owner, isTalviVo);
            Avatar.Show(owner, isTalviVo, false, showName);
        }
    }

    public void ShowAvatar(SimplePlayer owner, bool isTalviVo, bool showName, Vector3 position)
    {
        if (Avatar != null && owner != null)
        {
            LogOwner(owner, isTalviVo);
            Avatar.Show(owner, isTalviVo, false, showName, position);
        }
    }

    /// <summary>
    /// The owner the player now sees over a raid or attack island.
    /// </summary>
    private void LogOwner(SimplePlayer owner, bool isTalviVo)
    {
        if (Type != IslandType.MyIsland)
        {
            Debugger.Log(string.Format("{0} {1}: {2}{3}", Type, name, owner.Name, isTalviVo ? " (Cash King)" : string.Empty));
        }
    }

    public void HideAvatar()
    {
        if (Avatar != null)
        {
            Avatar.Hide();
        }
    }

    public void PlayStealAnimation(bool foundTalviVo)
    {
        if (StealParticles != null)
        {
            StealParticles.Play();
        }
    }

    /// <summary>
    /// Smoke over the hit item (or the shield taking the blow).
    /// </summary>
    public void PlayAttackAnimation(AttackResult result, Vector3 hitPosition, IslandItemType item)
    {
        if (result == AttackResult.Shield)
        {
            if (Shield != null && Shield.gameObject.activeInHierarchy)
            {
                Shield.FadeInOutShield(1f);
            }
            return;
        }
        var container = this[item];
        var smokePrefab = ResourceManager.LoadParticleSystem(Type);
        if (container == null || smokePrefab == null)
        {
            return;
        }
        var smoke = Instantiate(smokePrefab);
        smoke.transform.position = hitPosition == Vector3.zero ? container.transform.position : hitPosition;
        smoke.Play();
        Destroy(smoke.gameObject, 5f);
    }

    #endregion
}
