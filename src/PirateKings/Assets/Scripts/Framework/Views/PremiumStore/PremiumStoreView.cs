/*
 * Drives the premium store panel. It fills the spin and cash item lists into two container pairs,
 * one for the plain layout and one for the bundle layout. It plays the open and close animations
 * and shows a special-offer section with a price button, an optional countdown and a layout chosen
 * by bundle size. SetWithBundleMode and SetNoBundleMode choose which scroll view is live, and
 * TargetScrollRect follows that choice. SetData records the in-app type, which ResetScrollPosition
 * reads whenever Show runs. The timer's end handler is subscribed only while a countdown runs and
 * removed when it stops or the panel hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using PirateKings.Assets.Scripts.GUI.Store;
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Components.UI;
using PirateKings.Framework.Views.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.GUI;
using Object = UnityEngine.Object;

namespace PirateKings.Assets.Scripts.Framework.Views.PremiumStore
{
    public class PremiumStoreView : View
    {
        #region Fields

        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";
        private const string CONTENT_OPEN_STATE_NAME = "ContentOpen";
        private const string CASH_FORMAT_STRING = "{0:n0}";
        private const string ENDING_SPECIAL_OFFER_TEXT = "Ending";
        private const string SET_TIMER_TO_ENDING_TRIGGER = "set_timer_to_ending";
        private const string ONE_TIME_OFFER_TEXT = "ONE TIME OFFER!";
        private const string SPECIAL_OFFER_TEXT = "SPECIAL OFFER!";

        [SerializeField] private Animator _animator;

        [SerializeField] private PremiumStoreItemNew _storeItemPrefab;

        [SerializeField] private RectTransform _spinItemsContainer;
        [SerializeField] private RectTransform _cashItemsContainer;
        [SerializeField] private ScrollRect _scrollRect;

        [SerializeField] private RectTransform _spinItemsContainerBundleLayout;
        [SerializeField] private RectTransform _cashItemsContainerBundleLayout;
        [SerializeField] private ScrollRect _scrollRectBundleLayout;

        [SerializeField] private Color _purchaseButtonDefaultLightestColor;
        [SerializeField] private Color _purchaseButtonDeaultDarkestColor;

        [SerializeField] private GameObject _specialOfferBundleGameObject;
        [SerializeField] private Image _specialOfferBundleImage;

        [SerializeField] private UnityEngine.UI.Button _purchaseButton;

        [SerializeField] private GameObject _specialOfferExpirationTimerObject;
        [SerializeField] private StopWatchCustomFormat _specialOfferExpirationStopWatch;
        [SerializeField] private TextMeshProUGUI _specialOfferTimerText;
        [SerializeField] private TextMeshProUGUI _specialOfferPriceText;
        [SerializeField] private TextMeshProUGUI _specialOfferCurrencyText;

        [SerializeField] private BundleItemsLayout _oneItemLayout;
        [SerializeField] private BundleItemsLayout _twoItemsLayout;
        [SerializeField] private BundleItemsLayout _threeItemsLayout;
        [SerializeField] private BundleItemsLayout _fourItemsLayout;
        [SerializeField] private TextMeshProUGUI _oneTimeOfferTextObject;
        [SerializeField] private GameObject _bundleLayoutsObject;

        [SerializeField] private PlayerResourcesStatusBarView _playerResourcesStatusBar;
        [SerializeField] private Color _endingTimerColor;
        [SerializeField] private Animator _timerAnimator;
        [SerializeField] private UnityEngine.UI.Button _bannerButton;

        /// <summary>
        /// Set by SetData; Cash makes the opening scroll land at the bottom.
        /// </summary>
        private InAppType _inAppType;
        private GradientMappedImage _purchaseButtonImage;

        /// <summary>
        /// Keyed by item count minus one, so key 0 holds the one-item layout and key 3 the
        /// four-item layout.
        /// </summary>
        private IDictionary<int, BundleItemsLayout> _bundleItemsLayouts;

        #endregion



        #region Properties

        /// <summary>
        /// Set by SetWithBundleMode and SetNoBundleMode, so TargetScrollRect returns the visible
        /// scroll rect.
        /// </summary>
        private bool ShowBundle { get; set; }

        private ScrollRect TargetScrollRect
        {
            get { return ShowBundle ? _scrollRectBundleLayout : _scrollRect; }
        }

        public PlayerResourcesStatusBarView PlayerStatusBar
        {
            get { return _playerResourcesStatusBar; }
        }

        #endregion



        #region Events

        public event Action SpecialOfferPurchaseButtonClick;

        #endregion



        #region Mono Methods

        protected override void Awake()
        {
            base.Awake();

            // Cached for the purchase-button colour methods.
            _purchaseButtonImage = _purchaseButton.GetComponent<GradientMappedImage>();
            _bundleItemsLayouts = new Dictionary<int, BundleItemsLayout>();
            _bundleItemsLayouts.Add(0, _oneItemLayout);
            _bundleItemsLayouts.Add(1, _twoItemsLayout);
            _bundleItemsLayouts.Add(2, _threeItemsLayout);
            _bundleItemsLayouts.Add(3, _fourItemsLayout);

            // The banner starts non-interactive until TurnOnBannerButton is called.
            TurnOffBannerButton();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Runs on every enable, so each reopening resets the scroll and replays the open
            // animation.
            StartCoroutine(Show());
        }

        protected override void Start()
        {
            base.Start();

            // Each package list is instantiated twice, once per layout, so both scroll views hold
            // their own copies. Start runs once per component, so reopening does not add
            // duplicates.
            SetItems(LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items, _spinItemsContainer);
            SetItems(LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items, _spinItemsContainerBundleLayout);

            SetItems(LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items, _cashItemsContainer);
            SetItems(LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items, _cashItemsContainerBundleLayout);
        }
        #endregion



        #region Private Methods

        private void SetItems(List<PremiumItem> premiumItems, RectTransform itemsContainer)
        {
            for (var i = 0; i < premiumItems.Count; i++)
            {
                var premiumItem = premiumItems[i];

                var premiumStoreItem = Instantiate(_storeItemPrefab);
                premiumStoreItem.Init(premiumItem, i);
                // Passing false keeps the prefab's local layout inside the container.
                premiumStoreItem.transform.SetParent(itemsContainer, false);
            }
        }

        private void ResetScrollPosition()
        {
            // Cash scrolls to the bottom (0); any other type scrolls to the top (1) of whichever
            // scroll view is active.
            if (_inAppType == InAppType.Cash)
            {
                ScrollToCash();
            }
            else
            {
                TargetScrollRect.verticalNormalizedPosition = 1;
            }
        }

        #endregion



        #region Public methods

        public IEnumerator Hide()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            // One frame lets the animator enter the closing state, so the length read next belongs
            // to the new clip.
            yield return null;

            var clipLength = _animator.GetCurrentAnimatorStateInfo (0).length;
            yield return new WaitForSeconds(clipLength);

            // The timer stops and its handler is removed before deactivation, so no end callback
            // arrives for a hidden panel.
            StopSpecialOfferTimer();
            gameObject.SetActive(false);
        }

        public IEnumerator Show()
        {
            // The scroll is reset before activation, so the panel opens already at the right
            // position.
            ResetScrollPosition();

            gameObject.SetActive(true);
            _animator.SetTrigger(CONTENT_OPEN_STATE_NAME);
            yield return null;

            var clipLength = _animator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
        }

        public void InitializeStatusBar(int cashAmount, int spinsAmount, int dailyCoinsAmount, int shieldsAmount)
        {
            _playerResourcesStatusBar.InitializeStatusBar(cashAmount, spinsAmount, dailyCoinsAmount, shieldsAmount);
        }

        public void SetData(object data)
        {
            var showSignalData = data as ShowPremiumStoreSignalData;
            // Null or any other data type leaves the previous in-app type unchanged.
            if (showSignalData == null)
            {
                return;
            }

            _inAppType = showSignalData.InAppType;
        }

        public void SetPurchaseButtonData(string formatedPrice, string currencyCode)
        {
            _specialOfferPriceText.text = formatedPrice;
            _specialOfferCurrencyText.text = currencyCode;
        }

        public void OnPurchaseSpecialOfferButtonClick()
        {
            SpecialOfferPurchaseButtonClick.SafeInvoke();
        }

        public void SetNoTimerMode()
        {
            _specialOfferExpirationTimerObject.SetActive(false);
            _specialOfferExpirationStopWatch.Stop();
        }

        public void SetTimerMode(int remainingSeconds)
        {
            _specialOfferExpirationTimerObject.SetActive(true);
            // A positive count starts the countdown; removing the handler before adding it keeps a
            // single subscription. Zero or a negative count goes straight to the ending look.
            if (remainingSeconds > 0)
            {
                _specialOfferExpirationStopWatch.End -= OnSpecialOfferTimerEnd;
                _specialOfferExpirationStopWatch.End += OnSpecialOfferTimerEnd;
                _specialOfferExpirationStopWatch.StartTimer(remainingSeconds);
            }
            else
            {
                _specialOfferExpirationStopWatch.End -= OnSpecialOfferTimerEnd;
                _specialOfferExpirationStopWatch.Stop();
                SetSpecialOfferTimerToEnding();
            }
        }

        private void StopSpecialOfferTimer()
        {
            _specialOfferExpirationStopWatch.Stop();
            _specialOfferExpirationStopWatch.End -= OnSpecialOfferTimerEnd;
        }

        private void OnSpecialOfferTimerEnd()
        {
            // On expiry the handler unsubscribes itself and switches the display to the ending
            // state.
            StopSpecialOfferTimer();
            SetSpecialOfferTimerToEnding();
        }

        private void SetSpecialOfferTimerToEnding()
        {
            _timerAnimator.SetTrigger(SET_TIMER_TO_ENDING_TRIGGER);
            // The colour and text are written directly, replacing the countdown display.
            _specialOfferTimerText.color = _endingTimerColor;
            _specialOfferTimerText.text = ENDING_SPECIAL_OFFER_TEXT;
            _specialOfferExpirationStopWatch.enabled = false;
        }

        public void SetWithBundleMode()
        {
            ShowBundle = true;
            _specialOfferBundleGameObject.SetActive(true);
            _scrollRectBundleLayout.gameObject.SetActive(true);
            _scrollRect.gameObject.SetActive(false);
        }

        public void SetBundleFallbackImage()
        {
        }

        public void DisableFallbackLayouts()
        {
            _bundleLayoutsObject.SetActive(false);
            // This also hides the offer label; EnableFallbackLayouts turns back on only the
            // layouts object.
            _oneTimeOfferTextObject.gameObject.SetActive(false);
        }

        public void EnableFallbackLayouts()
        {
            _bundleLayoutsObject.SetActive(true);
        }

        public void ConfigureFallbackLayout(bool isOneTimeOffer, IList<BundleItem> bundleItems)
        {
            _oneTimeOfferTextObject.text = isOneTimeOffer ? ONE_TIME_OFFER_TEXT : SPECIAL_OFFER_TEXT;
            // Expects one to four items. Three items give key 2, the three-item layout; any other
            // count has no key, and the lookup throws KeyNotFoundException.
            var bundleItemsIndex = bundleItems.Count - 1;
            var bundleItemsLayout = _bundleItemsLayouts[bundleItemsIndex];

            bundleItemsLayout.ApplyBundleItems(bundleItems);
        }

        public void SetBundleImage(Sprite specialOfferSprite)
        {
            _specialOfferBundleImage.sprite = specialOfferSprite;
        }

        public void TurnOnBannerButton()
        {
            _bannerButton.interactable = true;
        }

        public void TurnOffBannerButton()
        {
            _bannerButton.interactable = false;
        }

        public void ConfigureBannerOnly()
        {
            // Drops the countdown and hides the purchase button, leaving only the banner.
            SetNoTimerMode();
            _purchaseButton.gameObject.SetActive(false);
        }

        public void ConfigurePurchaseButtonColors(Color lightestColor, Color darkestColor, Color strokeColor)
        {
            _purchaseButtonImage.UpdateVertexColorGradient(lightestColor, darkestColor);
            // The stroke colour is used for both the outline and the fill of the currency text.
            _specialOfferCurrencyText.outlineColor = strokeColor;
            _specialOfferCurrencyText.color = strokeColor;
        }

        public void ConfigurePurchaseButtonDefaultColors()
        {
            _purchaseButtonImage.UpdateVertexColorGradient(_purchaseButtonDefaultLightestColor, _purchaseButtonDeaultDarkestColor);
        }

        public void SetNoBundleMode()
        {
            // After this, or after SetWithBundleMode, exactly one of the two scroll views is
            // active.
            ShowBundle = false;
            _specialOfferBundleGameObject.SetActive(false);
            _scrollRectBundleLayout.gameObject.SetActive(false);
            _scrollRect.gameObject.SetActive(true);
        }

        private void ScrollToCash()
        {
            // A normalized value of 0 is the bottom of the scroll content.
            TargetScrollRect.verticalNormalizedPosition = 0;
        }

        #endregion
    }
}
