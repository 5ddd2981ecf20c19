/*
 * Decides whether a received promotional popup can be shown, and gets it on screen. Execute
 * retains the command, sets a deadline before which background clicks are ignored, locks input to
 * UGUI only, and builds validation data. Empty or tutorial promos unlock input and stop quietly,
 * while invalid promos take the failure path. In-app-purchase promos first wait up to five
 * unscaled seconds for the shop to initialise and check their item; other promos go straight to
 * downloading images behind a loading background and loader. Each failure logs an analytics reason
 * and ends in GeneralFailed, which calls Fail. Success calls Release, whose override cleans the
 * screen, and then shows the Promo popup.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using static PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds;
using System;
using UnityEngine;
using PirateKings.Input;
using PirateKings.Framework.Signals.Popups;

namespace PirateKings.Framework.Commands.Popups
{
    public class PromoPopupDataReceivedCommand : strange.extensions.command.impl.Command
    {
        #region Injected Properties

        [Inject] public IPopupManager PopupManager { get; set; }

        [Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public BackgroundClickedSignal BackgroundClickedSignal { get; set; }
        [Inject] public ILegacyInputManager InputManager { get; set; }
        [Inject] public PromoPopupDataReceivedSignal PromoPopupDataReceivedSignal { get; set; }

        #endregion

        #region Members

        const string LOG_PROMO_DATA_STRING_FORMAT = "Promotional popup show requested with type '{0}' and extra data '{1}'";
        const string PROMO_POPUP_CONTENT_NULL = "Recived Promo popup: Content is null";
        const string TIMEOUT_POPUP_STRING_FORMAT = "{0}, Timeout took: {1}ms";
        /// <summary>
        /// Used twice: as the limit on waiting for shop initialisation, and as the timeout passed
        /// to the content download.
        /// </summary>
        const float STORE_INIT_TIMEOUT_SECONDS = 5f;
        const string PROMO_POPUP_CLOSED_BY_USER_BEFOR_LOADING = "Promo popup closed by use before loading";
        /// <summary>
        /// Fallback used when there is no login response or its configured timeout is zero or
        /// negative.
        /// </summary>
        const float DEFAULT_ENABLE_TOUCH_AFTER_SECONDS = 5f;

        PromotionalPopupData PromoData { get; set; }
        PromoValidationData ValidationData { get; set; }
        /// <summary>
        /// Taken in Execute and returned either on the empty/tutorial early exit or in
        /// CleanUpScreen.
        /// </summary>
        InputLockObject _inputLock;

        /// <summary>
        /// Both handles are kept so GeneralFailed can stop a wait or download that is still running
        /// when a failure or cancel happens.
        /// </summary>
        Coroutine _waitForBillingInitCoroutine;
        Coroutine _loadPopupContentCoroutine;

        /// <summary>
        /// Wall-clock moment before which OnBackgroundClicked ignores clicks.
        /// </summary>
        DateTime _startReactOnTouchDateTime;

        const string PROMO_POPUP_DATA_RECEIVED_INVALID_FAIL_REASON = "PromoDataInvalid";
        const string PROMO_POPUP_ASSETS_LOADING_FAILED_REASON = "PromoAssetsLoadingFailed";
        const string PROMO_POPUP_BILLING_INITIALIZATION_FAILED_REASON = "BillingInitializationFailed";
        const string PROMO_POPUP_PREMIUM_ITEM_IS_MISSING_IN_BILLING = "PremiumItemMissing";
        const string PROMO_POPUP_DISMISSED_BY_USER = "DismissedByUser";

        #endregion

        /// <summary>
        /// Converts the server timeout from milliseconds to seconds; for example, 3000 gives 3.0,
        /// while 0 or no login response gives 5.
        /// </summary>
        float ReactOnBackgroundTouchAfterSeconds
        {
            get
            {
                if (LoginResponseContainer.LoginResponse == null || LoginResponseContainer.LoginResponse.Variables.loading_popup_timeout_ms <= 0)
                {
                    return DEFAULT_ENABLE_TOUCH_AFTER_SECONDS;
                }

                return LoginResponseContainer.LoginResponse.Variables.loading_popup_timeout_ms / 1000f;
            }
        }

        #region Command Implementation

        /// <summary>
        /// The data is logged at construction, before Execute runs.
        /// </summary>
        public PromoPopupDataReceivedCommand(PromotionalPopupData promoData) : base()
        {
            PromoData = promoData;
            LogPromoDataReceived(PromoData);
        }

        public override void Execute()
        {
            Retain();

            // For example, at 10:00:00 with a 3-second setting, background clicks before 10:00:03
            // are ignored.
            _startReactOnTouchDateTime = DateTime.Now.AddSeconds(ReactOnBackgroundTouchAfterSeconds);

            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Promo Popup Input Lock", "Lock input during promo popup", false));

            // A missing TutorialManager counts as being in the tutorial, so no promo is shown then
            // either.
            bool isTutorial = TutorialManager.Instance == null || TutorialManager.Instance.InTutorial;
            ValidationData = PromoValidationData.FromPromoData(PromoData, isTutorial);

            // These two cases unlock input and return without a failure log or a call to Fail.
            if (ValidationData.PromoDataEmpty || ValidationData.IsInTutorial)
            {
                InputManager.UnlockInput(_inputLock);
                return;
            }

            if (!ValidationData.IsValid)
            {
                ValidationFailed(ValidationData);
                return;
            }

            ProcceedPromoData(ValidationData, PromoData);
        }

        /// <summary>
        /// Releasing also removes the background listener, unlocks input and hides the loader, so
        /// the success path restores input before the popup shows.
        /// </summary>
        public override void Release()
        {
            base.Release();

            CleanUpScreen();
        }

        #endregion

        #region Private methods

        void ValidationFailed(PromoValidationData validationData)
        {
            // Logged with the PromoDataInvalid reason before the validation error text goes to the
            // debug log.
            AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, PromoPopupDataReceivedSignal.Trigger, PROMO_POPUP_DATA_RECEIVED_INVALID_FAIL_REASON, PromoData.ExtraData);

            string errorString = validationData.GetErrorValidationString();
            Debugger.Log(errorString, Debugger.LogLevelType.Error);

            GeneralFailed();
        }

        void InAppPromoFailed(bool isBillingInitialized, PromoValidationData validationData)
        {
            // False means BillingAwaiter reached its timeout before the shop finished
            // initialising; true means the item was missing from the shop.
            if (!isBillingInitialized) // billing init timeout
            {
                AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, PromoPopupDataReceivedSignal.Trigger, PROMO_POPUP_BILLING_INITIALIZATION_FAILED_REASON, PromoData.ExtraData);
                Debugger.Log("Promotional popup: Got InApp promo, but shop manager is not initialized. Package: " + validationData.PremiumItemId, Debugger.LogLevelType.Error);
            }
            else //invalid iap packege
            {
                AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, PromoPopupDataReceivedSignal.Trigger, PROMO_POPUP_PREMIUM_ITEM_IS_MISSING_IN_BILLING, PromoData.ExtraData);
                Debugger.Log("Promotional popup: Got InApp promo, but Package" + validationData.PremiumItemId + " is missing in billing manager", Debugger.LogLevelType.Error);
            }
            GeneralFailed();
        }

        void ContentLoadingFailed(PromoPopupContentData contentData)
        {
            AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, PromoPopupDataReceivedSignal.Trigger, PROMO_POPUP_ASSETS_LOADING_FAILED_REASON, PromoData.ExtraData);

            // The configured millisecond timeout is written into the trace entry next to the
            // content-null message.
            int timeout_ms = LoginResponseContainer.LoginResponse.Variables.loading_popup_timeout_ms;
            string logString = string.Format(TIMEOUT_POPUP_STRING_FORMAT, PROMO_POPUP_CONTENT_NULL, timeout_ms);
            JellyServiceLocator.TraceLogManager.WriteEntry(logString, "Main");

            // No-button content has no button image, so only the content texture is logged.
            if (contentData.NoButton)
            {
                Debugger.Log("Promo popup: Content loading failed. Content Image: " + contentData.ContentImageTexture, Debugger.LogLevelType.Error);
            }
            else
            {
                Debugger.Log("Promo popup: Content loading failed. Content Image: " + contentData.ContentImageTexture + ", Button Image: " + contentData.ButtonImageTexture, Debugger.LogLevelType.Error);
            }

            GeneralFailed();
        }

        void CanceledByUserFailed()
        {
            AnalyticsManager.LogPromoPopupFailed(PromoData.PromotionId, PromoData.PromotionalPopupType, PromoPopupDataReceivedSignal.Trigger, PROMO_POPUP_DISMISSED_BY_USER, PromoData.ExtraData);

            JellyServiceLocator.TraceLogManager.WriteEntry(PROMO_POPUP_CLOSED_BY_USER_BEFOR_LOADING, "Main");

            GeneralFailed();
        }

        void GeneralFailed()
        {
            // Queued popups are shown before the loading screen is torn down, then both coroutines
            // are stopped and the command is marked failed.
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();

            CleanUpScreen();

            PopupManager.HideBackground();

            // Stops whichever wait or download is still running, so a cancel during a download
            // does not later deliver PopupContentLoaded.
            CoroutineService.StopCoroutine(_waitForBillingInitCoroutine);
            CoroutineService.StopCoroutine(_loadPopupContentCoroutine);
            Fail();
        }

        void CleanUpScreen()
        {
            // Removing the listener stops later background clicks from triggering another cancel.
            BackgroundClickedSignal.RemoveListener(OnBackgroundClicked);

            InputManager.UnlockInput(_inputLock);
            PopupManager.HideLoader();
        }


        void ProcceedPromoData(PromoValidationData validationData, PromotionalPopupData promoData)
        {
            bool isIAP = (promoData.PromotionalPopupType == PromotionalPopupType.InAppPurchase);
            if (isIAP)
            {
                WaitForBillingInitialized((initialized) =>
                {
                    // Both conditions must hold: the shop initialised within the timeout, and the
                    // item is known to it.
                    bool goodToGo = initialized && IsBillingItemExists(validationData.PremiumItemId);
                    if (!goodToGo)
                    {
                        InAppPromoFailed(initialized, validationData);
                    }
                    else
                    {
                        DisplayLoadingBackground();
                        // The handle is stored so GeneralFailed can stop the download if the user
                        // cancels.
                        _loadPopupContentCoroutine = ContinueLoadPopupContent(promoData, PopupContentLoaded);
                    }
                });
            }
            else
            {
                DisplayLoadingBackground();
                _loadPopupContentCoroutine = ContinueLoadPopupContent(promoData, PopupContentLoaded);
            }
        }

        bool IsBillingItemExists(string premiumItemId)
        {
            // The item must exist in both PremiumItems and ShopProductsDic; being in only one
            // counts as missing.
            var goodToGo = JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.ContainsKey(premiumItemId)
                        && JellySingletonHolder<ShopManager, ShopManager>.Instance.ShopProductsDic.ContainsKey(premiumItemId);

            return goodToGo;
        }

        void PopupContentLoaded(bool isSuccessfullyLoaded, PromoPopupContentData popupData)
        {
            if (!isSuccessfullyLoaded)
            {
                ContentLoadingFailed(popupData);
            }
            else
            {
                // Release runs first, so input is unlocked, the loader hidden and the cancel
                // listener removed before the promo popup appears.
                Release();
                DisplayPromoPopup(PromoData, popupData, ValidationData);
            }
        }

        void DisplayLoadingBackground()
        {
            PopupManager.ShowBackground(BackgroundType.PromoPopupBackground, true, false);
            PopupManager.ShowLoader();

            // From here on, a background click after the deadline cancels loading through
            // CanceledByUserFailed.
            BackgroundClickedSignal.AddListener(OnBackgroundClicked);
        }

        Coroutine ContinueLoadPopupContent(PromotionalPopupData promoData, Action<bool, PromoPopupContentData> callback)
        {
            PromoPopupContentData content = null;
            // NoButton promos and in-app promos with a dynamic button download only the content
            // image; all others also download the action button image.
            if (promoData.PromotionalPopupType == PromotionalPopupType.NoButton)
            {
                content = PromoPopupContentData.CreateNoButton(CoroutineService, promoData.ContentImageURL);
            }
            else if (promoData.PromotionalPopupType == PromotionalPopupType.InAppPurchase && promoData.UseDynamicIAPButton)
            {
                content = PromoPopupContentData.CreateNoButton(CoroutineService, promoData.ContentImageURL);
            }
            else
            {
                content = PromoPopupContentData.CreateWithButton(CoroutineService, promoData.ContentImageURL, promoData.ActionButtonImageURL);
            }

            // The download gets the callback and the five-second timeout, and its coroutine handle
            // is returned to the caller for storage.
            return CoroutineService.StartCoroutine(content.Download(callback, STORE_INIT_TIMEOUT_SECONDS));
        }

        void DisplayPromoPopup(PromotionalPopupData promoData, PromoPopupContentData popupContent, PromoValidationData validationData)
        {
            var popupData = new PromoPopupData()
            {
                ButtonImageTexture = popupContent.ButtonImageTexture,
                ContentImageTexture = popupContent.ContentImageTexture,
                PopupType = promoData.PromotionalPopupType,
                RequestedBackground = ImageBackgroundTypeFromPromotionalBackgroundType(promoData.BackgroundType),
                PremiumItemId = validationData.PremiumItemId,
                PromotionId = promoData.PromotionId,
                DefaultButtonColorHex = promoData.ButtonColorHex,
                DiscountColorHex = promoData.DiscountColorHex,
                ShowDiscountAmount = promoData.ShowDiscountAmount,
                ShowOldPrice = promoData.ShowOldPrice,
                CloseButtonOffsetX = promoData.CloseButtonOffsetX,
                CloseButtonOffsetY = promoData.CloseButtonOffsetY,
                ButtonOffsetX = promoData.ButtonOffsetX,
                ButtonOffsetY = promoData.ButtonOffsetY,
                ContentImageCenterOffsetX = promoData.CenterPopupOffsetX,
                ContentImageCenterOffsetY = promoData.CenterPopupOffsetY,
                ExtraData = promoData.ExtraData,
                PremiumItemType = promoData.PremiumItemType,
                AppleIapItemIdsRestriction = promoData.AppleIAPItemIDsRestriction,
                GoogleIapItemIdsRestriction = promoData.GoogleIAPItemIDsRestriction,
                UseDynamicIapButton = promoData.UseDynamicIAPButton,
            };
            // Set on the popup data after the initializer and before it is handed to ShowPopup.
            popupData.DontWaitForPreviousBackgroundHide = true;

            PopupManager.ShowPopup(PopupNamesType.Promo, popupData);
        }

        void WaitForBillingInitialized(Action<bool> callback)
        {
            _waitForBillingInitCoroutine = CoroutineService.StartCoroutine(BillingAwaiter(callback));
        }

        System.Collections.IEnumerator BillingAwaiter(Action<bool> callback)
        {
            // Unscaled time keeps a zero time scale from stretching the wait; for example,
            // starting at 100.0, it gives up after 105.0.
            float timeoutTime = Time.unscaledTime + STORE_INIT_TIMEOUT_SECONDS;

            while (timeoutTime > Time.unscaledTime && !JellySingletonHolder<ShopManager, ShopManager>.Instance.IsInit)
            {
                yield return null;
            }
            // Reports the shop's state at exit, so a timeout passes false and an early finish
            // passes true.
            callback.SafeInvoke(JellySingletonHolder<ShopManager, ShopManager>.Instance.IsInit);
        }

        void OnBackgroundClicked(BackgroundType backgroundType)
        {
            // Clicks before the deadline are dropped, so the loading screen cannot be dismissed at
            // once.
            if (DateTime.Now < _startReactOnTouchDateTime)
            {
                return;
            }

            CanceledByUserFailed();
        }

        #region Loggers

        void LogPromoDataReceived(PromotionalPopupData promoData)
        {
            Debugger.Log(string.Format(LOG_PROMO_DATA_STRING_FORMAT, promoData.PromotionalPopupType, promoData.ExtraData), Debugger.LogLevelType.Log);
        }
        #endregion


        /// <summary>
        /// Gray and any value not listed both map to PromoPopupBackground.
        /// </summary>
        BackgroundType ImageBackgroundTypeFromPromotionalBackgroundType(PromotionalBackgroundType promotionalBackgroundType)
        {
            switch (promotionalBackgroundType)
            {
                case PromotionalBackgroundType.Black:
                    return BackgroundType.Black;
                case PromotionalBackgroundType.Gray:
                    return BackgroundType.PromoPopupBackground;
                case PromotionalBackgroundType.Transparent:
                    return BackgroundType.Transparent;
            }

            return BackgroundType.PromoPopupBackground;
        }

        #endregion

    }
}
