/*
 * Connects in-app purchases to the game. Initialize gathers the purchasable items from the login
 * response into PremiumItems, hands them to an Android IAP manager and subscribes to its purchase
 * responses. BuyItem locks input, shows a loading icon and dark background, remembers an optional
 * callback and forwards the purchase; OnServerPurchaseValidationResponse undoes that UI state and
 * routes the response to the callback or to GUIManager. CheckPurchaseResponse interprets server
 * replies and, when cash is short, offers the smallest out-of-cash package that covers the gap.
 * _currentCallback and _inputLock hold one purchase at a time, and Initialize must run before any
 * method that reads _iapManager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using MideRel.Extensions;
using MideRel.Utils;

using PirateKings.Facebook.Responses;
using PirateKings.Facebook.Responses.DataTypes;
using PirateKings.GUI.Darkbackground;
using PirateKings.InAppPurchase;
using PirateKings.Input;

using MideRel;

using UnityEngine;

public class ShopManager : JellySingleton<ShopManager, ShopManager>
{
    #region - Variables & Properties -

    private const string FB_CURR_HEADER = "currency";
    private const string FB_CURR_MULT_ID = "usd_exchange_inverse";
    private const string FB_CURR_CODE_ID = "user_currency";

    public bool IsInit
    {
        // Ready only when Initialize has run and the IAP manager reports its own initialization
        // done; _isInit alone turns true before the store is ready.
        get { return _isInit && _iapManager != null && _iapManager.IsInit; }
    }

    public bool CurrencyInitialized { get; private set; }

    public Dictionary<string, PremiumItem> PremiumItems { get; private set; }

    public Dictionary<string, ShopProduct> ShopProductsDic
    {
        get { return _iapManager.ShopProductsDic; }
    }

    /// <summary>
    /// Set by ShowOutOfCashPopup, together with OutOfCashAmount, just before the out-of-cash popup
    /// is shown.
    /// </summary>
    public ShopProduct OutOfCashProduct { get; private set; }

    public int OutOfCashAmount { get; private set; }

    private bool _isInit;

    private IAPManagerBase _iapManager;

    /// <summary>
    /// Callback for the purchase in progress; a second BuyItem before the response arrives replaces
    /// it.
    /// </summary>
    private Action<InAppPurchaseResponse> _currentCallback;

    private InputLockObject _inputLock;

    private float _currencyMultiplier = 1.0f;
    /// <summary>
    /// These defaults are kept until InitializeCurrencyCallback receives a non-null result.
    /// </summary>
    private string _currencyCode = "USD";

    #endregion - Variables & Properties -

    #region - Initializations -

    public void Initialize()
    {
        // Repeat calls return at once, so the IAP manager is created and subscribed only once.
        if (_isInit == true) { return; }

        _isInit = true;
        CurrencyInitialized = false;

        // PremiumItems must be filled before the IAP manager is built from it.
        CreatePremiumItems();

        _iapManager = new AndroidIAPManager(PremiumItems);
        _iapManager.Initialize();

        _iapManager.OnReceivedPurchaseResponse += OnServerPurchaseValidationResponse;
    }

    private void CreatePremiumItems()
    {
        // Packages are added in this order and an ID already present is skipped, so the first
        // package listing an ID decides its InAppType. The special offer comes last and is added
        // only if its ID is still free.
        PremiumItems = new Dictionary<string, PremiumItem>();

        CheckAndAddPremiumItems(LoginResponseContainer.LoginResponse.CashStorePremiumPackage, InAppType.Cash);
        CheckAndAddPremiumItems(LoginResponseContainer.LoginResponse.SpinStorePremiumPackage, InAppType.Spins);
        CheckAndAddPremiumItems(LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage, InAppType.Cash);
        CheckAndAddPremiumItems(LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage, InAppType.Spins);
        CheckAndAddPremiumItems(LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage, InAppType.SlotSpins);
        CheckAndAddPremiumItems(LoginResponseContainer.LoginResponse.PowerupsPremiumPackage, InAppType.Powerup);
        AddSpecialOfferBundleItem(LoginResponseContainer.LoginResponse.SpecialOfferPremiumPackage);
    }

    private void InitializeCurrencyCallback(FacebookCurrency result)
    {
        // A null result leaves the USD code and the 1.0 multiplier in place, and
        // CurrencyInitialized stays false.
        if (result == null) { Debugger.Log("Facebook currency result is null"); return; }

        _currencyCode = result.UserCurrency;
        _currencyMultiplier = result.UsdExchangeInverse;

        Debugger.Log(string.Format("ShopManager: Currency multiplier: {0} code: {1}", _currencyMultiplier, _currencyCode));

        CurrencyInitialized = true;
    }

    private void AddSpecialOfferBundleItem(PirateKings.Framework.DataTypes.Store.SpecialOfferPremiumPackage specialOfferBundleData)
    {
        if (specialOfferBundleData == null || !specialOfferBundleData.IsValid) { return; }

        // The bundle is stored with Amount 0 under the special-offer type, keyed by its
        // PremiumItemID.
        if (!PremiumItems.ContainsKey(specialOfferBundleData.PremiumItemID))
        {
            PremiumItem premiumItem = new PremiumItem
            {
                Amount = 0,
                ID = specialOfferBundleData.PremiumItemID,
                Type = InAppType.SpecialOfferBundle,
                PriceTier = specialOfferBundleData.PriceTier
            };

            PremiumItems.Add(specialOfferBundleData.PremiumItemID, premiumItem);
        }
    }

    private void CheckAndAddPremiumItems(ClientPremiumPackage clientPremiumPackage, InAppType inAppType)
    {
        // Null items and IDs already taken by an earlier package are skipped. The accepted item's
        // Type is overwritten on the login response's own object.
        if (clientPremiumPackage == null || clientPremiumPackage.Items.IsNullOrEmpty()) { return; }
        foreach (PremiumItem item in clientPremiumPackage.Items)
        {
            if (item == null || PremiumItems.ContainsKey(item.ID)) { continue; }

            item.Type = inAppType;

            if (!PremiumItems.ContainsKey(item.ID))
                PremiumItems.Add(item.ID, item);
        }
    }
    #endregion - Initializations -

    #region - Public Members -

    public string GetFormattedPrice(string itemId)
    {
        // An ID missing from the store's product list gives the literal text Error instead of
        // throwing.
        if (!_iapManager.ShopProductsDic.ContainsKey(itemId)) { return "Error"; }

        String formattedPrice = _iapManager.ShopProductsDic[itemId].FormattedPrice;

        return formattedPrice;
    }

    public string GetCurrencyCode(string itemId)
    {
        // Falls back to the account-wide code, USD by default, when the store has no product for
        // the ID.
        return !_iapManager.ShopProductsDic.ContainsKey(itemId) ? _currencyCode : _iapManager.ShopProductsDic[itemId].CurrencyCode;
    }

    public void BuyItem(string item, InAppType type, PurchaseTriggerType purchaseTrigger,
                        string purchaseTriggerData, Action<InAppPurchaseResponse> callback = null,
                        bool lockInput = true, string inAppItemTypeAmount = "")
    {
        Debugger.Log(string.Format("Buying item {0} of type {1}", item, type));

        if (lockInput)
        {
            // The lock is named after this object and is released when the server's purchase
            // response arrives.
            _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Buy item"));
        }

        JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Show();
        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground));

        // Stored before the purchase starts, so a response raised during the IAP manager's BuyItem
        // still finds it.
        _currentCallback = callback;

        _iapManager.BuyItem(item, type, purchaseTrigger, purchaseTriggerData, inAppItemTypeAmount);
    }

    private void OnServerPurchaseValidationResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        // The loading icon, background and input lock are undone before the response is checked,
        // so they also clear for null or invalid responses.
        JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Hide();
        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));

        if (JellyServiceLocator.InputManager != null)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }

        // Null and invalid responses are only logged and are still passed on, so every handler
        // must cope with them.
        if (inAppPurchaseResponse == null)
        {
            Debugger.Log("OnServerPurchaseValidationResponse: Received null response.", Debugger.LogLevelType.Error);
        }
        else if (!inAppPurchaseResponse.IsValid)
        {
            Debugger.Log("IAP invalid response from server: " + inAppPurchaseResponse.Result);
        }

        // A stored callback is used once and then cleared; without one, GUIManager handles the
        // response.
        if (_currentCallback != null)
        {
            _currentCallback(inAppPurchaseResponse);
            _currentCallback = null;
        }
        else
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.OnPurchaseResponse(inAppPurchaseResponse);
        }
    }

    /// <summary>
    /// Returns true only for a non-null, connected, valid response that is not a not-enough-cash
    /// error; every false path has already shown feedback or logged.
    /// </summary>
    public bool CheckPurchaseResponse(BaseServerResponse response, int cashNeeded, 
        PopupTrigger trigger)
    {
        if (response == null || response.IsConnectionFailure)
        {
            JellyServiceLocator.StrangePopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.ConnectionFailure, false, 2f);
            return false;
        }

        // On a cash shortfall the top bar is synced to the server's cash. A theft popup is then
        // preferred over the buy-cash offer when the response carries steal news.
        if (response.ErrorCode == ErrorCodeType.PlayerNotEnoughCash)
        {
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.NotEnoughCash);

            if (response.PlayerState != null)
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.TopMenuCash.UpdateCash(response.PlayerState.Cash);
            }

            NewsItem theftNews = GetTheftNews(response);
            if (theftNews == null)
            {
                    ShowOutOfCashPopup(cashNeeded, trigger);
            }
            else 
            {
                ShowOutOfCashTheftPopup(theftNews);
            }

            return false;
        }
        else if (response.IsValid == false)
        {
            Debugger.Log("Purchase response failed; invalid server response.", Debugger.LogLevelType.Error);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first news item of type Steal, or null when there is none.
    /// </summary>
    private NewsItem GetTheftNews(BaseServerResponse response)
    {
        if (response == null || response.News == null) { return null; }

        foreach (NewsItem news in response.News)
        {
            if (news.Type == NewsType.Steal)
            {
                return news;
            }
        }

        return null;
    }    

    private void ShowOutOfCashTheftPopup(NewsItem theft)
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowOutOfCashTheft(theft);
    }


    private void ShowOutOfCashPopup(int missingCash, PopupTrigger trigger)
    {
        // Falls back to a plain error popup when the store is not ready or the login response has
        // no out-of-cash items.
        ClientPremiumPackage outOfCashPremiumPackage = LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage;

        if (_iapManager.IsInit == false || outOfCashPremiumPackage == null || outOfCashPremiumPackage.Items.IsNullOrEmpty())
        {
            ShowSimpleError();
            return;
        }

        // The login response's list is sorted in place by ascending Amount, so later readers see
        // it sorted.
        List<PremiumItem> allPremiumItems = outOfCashPremiumPackage.Items;
        allPremiumItems.Sort(new PremuimItemComparer());
        int lastItemId = allPremiumItems.Count - 1;
        // The largest package is the default when none covers the missing cash.
        PremiumItem premiumItem = allPremiumItems[lastItemId];
        
        // The first package whose Amount reaches the shortfall wins: with amounts 100, 500 and
        // 2000, missingCash 300 picks 500, and missingCash 5000 keeps 2000.
        foreach (PremiumItem iterationPremiumItem in allPremiumItems)
        {
            if (IsMatchingPackageForMissingCashAmount(missingCash, iterationPremiumItem))
            {
                premiumItem = iterationPremiumItem;
                break;
            }
        }

        // Only packages the store returned a product for can be offered; otherwise the plain error
        // is shown.
        if (_iapManager.ShopProductsDic.ContainsKey(premiumItem.ID))
        {
            OutOfCashAmount = premiumItem.Amount;
            OutOfCashProduct = _iapManager.ShopProductsDic[premiumItem.ID];
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowOutOfCash(trigger);
        }
        else
        {
            ShowSimpleError();
        }
    }

    private void ShowSimpleError()
    {
        StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.NotEnoughCashAndIAPNotWorking, false, 3));
    }

    private bool IsMatchingPackageForMissingCashAmount(int missingCash, PremiumItem premiumItem)
    {
        return missingCash <= premiumItem.Amount;
    }

    public override void Init() { }

    protected override void OnDestroy()
    {
        // !this and !gameObject use Unity's destroyed-object checks; the IAP manager is then asked
        // to clear its event listeners so it no longer calls into this instance.
        if (!this || !gameObject || _iapManager == null) { return; }

        _iapManager.ClearEventListeners();
    }

    #endregion - Public Members -

    #region - Nested Classes -
    /// <summary>
    /// Orders items by ascending Amount, and equal amounts compare as 0.
    /// </summary>
    private class PremuimItemComparer : IComparer<PremiumItem>
    {
        public int Compare(PremiumItem x, PremiumItem y)
        {
            if (x.Amount == y.Amount) return 0;
            if (x.Amount >= y.Amount) return 1;
            return -1;
        }

    }
    #endregion
}
