/*
 * Popup for buying worker pirates on one island. Show(islandLevel) initializes, activates the
 * object, wires the close buttons, fills the items, listens to server responses and fades in; Hide
 * disables the close buttons, stops listening and fades out. Pressing an item calls
 * IslandCashCollector.TryUpgradeIsland; success raises ItemPurchased and hides the shop, and
 * failure re-allows pressing. UpdateItems sets each slot to purchased, available or unavailable
 * from the owned pirate count, and is re-run on server responses, purchases and relevant
 * power-ups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Game.Events;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GUIFader))]
public class PirateShop : MonoBehaviour
{
    public event Action OnShow;
    public event Action OnHide;
    public event Action ItemPurchased;

    public Transform Glow;
    public Transform PurchaseText;
    public Text PriceText;
    public Text DisabledPriceText;
    public GameObject BuyText;

    public List<PirateShopItem> Buttons = new List<PirateShopItem>();

    public Vector3 LastButtonPressedPosition { get; private set; }
    public float HideFadeTime { get { return _fader.HideFadeTime; } }
    public float ShowFadeTime { get { return _fader.ShowFadeTime; } }
    public bool ShowTutorialPrices { get; set; }
    /// <summary>
    /// Both getters call Initialize so the fader exists even before Start runs.
    /// </summary>
    public bool IsVisible { get { Initialize(); return _fader.IsVisible; } }
    public bool IsFading { get { Initialize(); return _fader.IsFading; } }
    public List<PirateShopCloseButton> CloseButtons;

    private GUIFader _fader;
    private bool _isInit;
    private bool _didPressButton;
    private int _currentIslandLevel;

    #region External functions

    void Start()
    {
        Initialize();
    }

    void OnSuccessfulIAPCallback(InAppPurchaseResponse r)
    {
        if (gameObject.activeSelf)
        {
            UpdateItems(_currentIslandLevel);
        }
    }

    private void OnPowerupPurchased(PowerupType powerup)
    {
        // Only the miners-speed power-up changes displayed rates, and only once a level has been
        // shown.
        if (powerup == PowerupType.MinersSpeed && _currentIslandLevel > 0)
        {
            UpdateItems(_currentIslandLevel);
        }
    }

    public IEnumerator Show(int islandLevel)
    {
        Initialize();
        _currentIslandLevel = islandLevel;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();     
        }

        foreach (var button in CloseButtons)
        {
            button.gameObject.SetActive(true);    
            // Removing before adding keeps repeated Show calls from attaching Hide more than once.
            button.PressClose -= Hide;
            button.PressClose += Hide;
        }

        UpdateItems(_currentIslandLevel);

        // Same remove-then-add pattern, so each response refreshes the items once.
        CkmClient.OnServerResponse -= OnServerResponse;
        CkmClient.OnServerResponse += OnServerResponse;

        yield return StartCoroutine(_fader.FadeIn(OnFadeIn));
    }

    private void OnServerResponse(BaseServerResponse response)
    {
        // Ignores responses while hidden or still fading in.
        if (!IsVisible)
        {
            return;
        }

        UpdateItems(_currentIslandLevel);
    }

    private void OnFadeIn()
    {
        if (OnShow != null)
        {
            OnShow();
        }
    }

    public void Hide()
    {
        Initialize();
        foreach (var button in CloseButtons)
        {
            button.gameObject.SetActive(false);
        }
        CkmClient.OnServerResponse -= OnServerResponse;
        _fader.FadeOut(OnFadeOut);
    }

    private void OnFadeOut()
    {
        if (OnHide != null)
        {
            OnHide();
        }

        // Reset on fade-out so the next showing accepts a press.
        _didPressButton = false;
    }

    public void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        _isInit = true;
        _fader = GetComponent<GUIFader>();

        // Runs once because of the _isInit guard, so item presses are not subscribed twice.
        foreach (var button in Buttons)
        {
            button.PressedPirateButton += OnPressedPirateButton;
        }

        IslandCashCollector.Instance.PurchasedPirateSuccess += OnPiratePurchaseSuccess;
        IslandCashCollector.Instance.PurchasedPirateFail += OnPiratePurchaseFail;

        GUIManager.Instance.OnSuccessfulIAP += OnSuccessfulIAPCallback;

        // The power-up subscription depends on a login variable; OnDestroy checks the same
        // variable to remove it.
        if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
        {
            IPowerupsEventBus bus = JellyServiceLocator.PowerupsEventBus; 
            bus.PowerupSuccessfullyPurchased -= OnPowerupPurchased;
            bus.PowerupSuccessfullyPurchased += OnPowerupPurchased;
        }
    }

    void OnDestroy()
    {
        if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
        {
            IPowerupsEventBus bus = JellyServiceLocator.PowerupsEventBus; 
            bus.PowerupSuccessfullyPurchased -= OnPowerupPurchased;
        }
    }

    #endregion

    #region Interactions

    private void OnPiratePurchaseFail()
    {
        _didPressButton = false;
    }

    private void OnPressedPirateButton()
    {
        // Only one upgrade request at a time; cleared by purchase failure or by fade-out after
        // success.
        if (_didPressButton)
        {
            return;
        }

        _didPressButton = true;

        IslandCashCollector.Instance.TryUpgradeIsland(_currentIslandLevel);
    }

    void OnPiratePurchaseSuccess()
    {
        ItemPurchased.SafeInvoke();
        Hide();
    }

    #endregion

    #region Updates

    public void UpdateItems(int islandLevel)
    {
        // The owned count picks the buyable slot: with 2 pirates, buttons 0 and 1 are purchased, 2
        // is available and the rest unavailable.
        int yourPirateAmount = IslandCashCollector.Instance.GetPirateAmount(islandLevel);
        // Everything is hidden first, so if the count reaches Buttons.Count no price or glow
        // appears.
        PriceText.gameObject.SetActive(false);
        PurchaseText.gameObject.SetActive(false);
        DisabledPriceText.gameObject.SetActive(false);
        Glow.gameObject.SetActive(false);
        for (int i = 0; i < Buttons.Count; i++)
        {
            PirateShopItem b = Buttons[i];

            // Slot i shows the daily rate at upgrade level i+1; digit grouping comes from
            // ToString("N0"), and the format adds the $ prefix.
            b.RateText.text = string.Format("${0:n0}", IslandCashCollector.Instance.GetIslandDailyGoldRate(islandLevel, i + 1).ToString("N0"));
            if (i == yourPirateAmount)
            {//Your current amount of pirates.
                PriceText.gameObject.SetActive(true);
                PurchaseText.gameObject.SetActive(true);
                Glow.gameObject.SetActive(true);
                // Glow and purchase text move onto the available button, then glow shifts 1 unit
                // left and the text 60 units down.
                Glow.localPosition = PurchaseText.localPosition = b.transform.localPosition;
                Glow.SetPositionX(Glow.localPosition.x - 1f);
                PurchaseText.SetPositionY(PurchaseText.localPosition.y - 60f);
                if (ShowTutorialPrices)
                {
                    // Tutorial mode shows the free label and hides the buy text without checking
                    // cash.
                    PriceText.text = PirateKingStrings.SimpleWords.Free;
                    BuyText.gameObject.SetActive(false);
                }
                else
                {
                    // get the price of the next pirate and show it
                    int value = IslandCashCollector.Instance.GetNextPiratePrice(islandLevel, yourPirateAmount + 1);
                    string valueText = value.ToString("N0");
                    PriceText.text = valueText;
                    DisabledPriceText.text = valueText;
                    // Cash equal to the price counts as affordable; otherwise only the disabled
                    // price text shows.
                    bool canBuy = CkmClient.LatestPlayerImage.Cash >= value;
                    BuyText.gameObject.SetActive(canBuy);
                    PriceText.gameObject.SetActive(canBuy);
                    DisabledPriceText.gameObject.SetActive(!canBuy);
                }
                b.ButtonState = PirateShopItem.ButtonStates.Available;
            }
            else if (i < yourPirateAmount)
            {//The pirates you own.
                b.ButtonState = PirateShopItem.ButtonStates.Purchased;
            }
            else if (i > yourPirateAmount)
            {//The pirates you can have the price of, but don't have yet.
                b.ButtonState = PirateShopItem.ButtonStates.Unavailable;
            }
        }
    }

    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }

    #endregion
}
