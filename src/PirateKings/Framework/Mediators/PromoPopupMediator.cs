/*
 * Shows a configurable promotional popup described by its PromoPopupData. Initialize locks input
 * to UI only, keeps the view's elements disabled until the view reports it is shown, and builds
 * the content image and button. It then positions the elements from the data's offsets, shows the
 * view and records the show time for analytics. The action button dispatches a click signal that
 * carries the popup's promotion and item data; for most popup types the popup is closed first. The
 * close button, or a base close request, shows queued popups and then closes. Each close logs how
 * long the popup was open, and Remove unlocks input and unsubscribes.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Input;
using PirateKings.Managers.Analytics;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    public class PromoPopupMediator : BasePopupMediator<PromoPopupData>
    {
        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public PromoPopupView View { get; set; }

        [Inject]
        public PromoPopupButtonClickSignal ClickedSignal { get; set; }

        [Inject]
        public PromoPopupDataReceivedSignal PromoPopupDataReceivedSignal { get; set; }

        /// <summary>
        /// Format for the discount badge text; a discount of 25 becomes "25%".
        /// </summary>
        private const string PERCENTAGE_FORMAT = "{0}%";
        private InputLockObject _inputLock;
        private float _popupShownAtTime;

        protected override void Initialize()
        {
            // Elements are disabled before Show, and the view events are subscribed before Show,
            // so the PopupShow event that re-enables them is not missed. Logging runs last so
            // _popupShownAtTime is set once the popup is displayed.
            LockInput();
            View.DisableViewElements();
            SubscribeOnViewEvents();
            InitializePromoPopupView();
            PositionPopupElements();
            DisplayPromoPopup();
            LogPromoPopupOpened();
        }

        protected override void Remove()
        {
            UnlockInput();
            UnsubscribeFromViewEvents();
        }

        private void SubscribeOnViewEvents()
        {
            View.PopupShow -= OnPromoPopupShown;
            View.PopupShow += OnPromoPopupShown;

            View.CloseClicked -= CloseButtonClicked;
            View.CloseClicked += CloseButtonClicked;

            View.ButtonClick -= ButtonClicked;
            View.ButtonClick += ButtonClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.PopupShow -= OnPromoPopupShown;
            View.CloseClicked -= CloseButtonClicked;
            View.ButtonClick -= ButtonClicked;
        }

        private void OnPromoPopupShown()
        {
            View.EnableViewElements();
        }

        protected override void ClosePopupRequested()
        {
            CloseButtonClicked();
        }

        private void CloseButtonClicked()
        {
            GUIManager.Instance.ShowQueuedPopups();
            ClosePromoPopup(closedByActionButton: false);
        }

        private void ButtonClicked()
        {
            // A FacebookFriendsPermission popup stays open while the click is handled. Every other
            // type is closed, with its close logged, before the signal is dispatched.
            bool shouldClosePopup = ShouldPopupBeClosed(PopupData.PopupType);
            if (shouldClosePopup)
            {
                ClosePromoPopup(closedByActionButton: true);
            }
            // The click data repeats the popup's identifiers and IAP restrictions, plus the show
            // time, so the signal's listeners do not need the popup data.
            PromoPopupClickData clickData = new PromoPopupClickData
            {
                PopupType = PopupData.PopupType,
                PremiumItemId = PopupData.PremiumItemId,
                PremiumItemType = PopupData.PremiumItemType,
                ExtraData = PopupData.ExtraData,
                PromotionId = PopupData.PromotionId,
                AppleIapItemIdsRestriction = PopupData.AppleIapItemIdsRestriction,
                GoogleIapItemIdsRestriction = PopupData.GoogleIapItemIdsRestriction,
                ShownAtTime = _popupShownAtTime
            };
            ClickedSignal.Dispatch(clickData);
        }

        private bool ShouldPopupBeClosed(PromotionalPopupType promoPopupType)
        {
            switch (promoPopupType)
            {
                case PromotionalPopupType.FacebookFriendsPermission:
                    return false;

                default:
                    return true;
            }
        }

        private void LogPromoPopupOpened()
        {
            // Time.time is stored so the close log can report the duration; a popup opened at 10.0
            // and closed at 14.5 reports 4.5.
            _popupShownAtTime = Time.time;
            AnalyticsManager.LogPromoPopupOpened(PopupData.PromotionId, PopupData.PopupType, PromoPopupDataReceivedSignal.Trigger, PopupData.ExtraData);
        }

        private void LogPromoPopupClosed(bool closedByActionButton)
        {
            // An action-button close is logged as PopUp and any other close as Close.
            PromoPopupActionTakenType actionTakenType = closedByActionButton ? PromoPopupActionTakenType.PopUp : PromoPopupActionTakenType.Close;
            AnalyticsManager.LogPromoPopupClosed(PopupData.PromotionId, PopupData.PopupType, PromoPopupDataReceivedSignal.Trigger, actionTakenType,
                Time.time - _popupShownAtTime, PopupData.ExtraData);
        }

        private void ClosePromoPopup(bool closedByActionButton)
        {
            LogPromoPopupClosed(closedByActionButton);
            CloseView(View);
        }

        private bool OnPopupCloseRequested()
        {
            ClosePromoPopup(closedByActionButton: false);
            return true;
        }

        private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Exit Popup Lock", "Lock input during popup", false));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        private void InitializePromoPopupView()
        {
            View.SetContentImage(PopupData.ContentImageTexture);

            // A dynamic button requires both the InAppPurchase type and UseDynamicIapButton. Any
            // other type except NoButton gets a custom image button, and NoButton switches the
            // view to its no-button mode.
            bool isDynamicIAP = PopupData.PopupType == PromotionalPopupType.InAppPurchase && PopupData.UseDynamicIapButton;

            // Special dynamic discount button for IAP promo popup
            if (isDynamicIAP)
            {
                DisplayDynamicDiscountButton();
            }
            else if (PopupData.PopupType != PromotionalPopupType.NoButton)
            {
                DisplayCustomImageButton();
            }
            else
            {
                View.SwitchNoButtonMode();
            }
        }

        /// <summary>
        /// Price and currency code come from the shop for PremiumItemId. The discount badge appears
        /// only when the shop knows the item and ShowDiscountAmount is set, and the old price also
        /// requires a discount above zero.
        /// </summary>
        private void DisplayDynamicDiscountButton()
        {
            string premiumItemId = PopupData.PremiumItemId;
            Color? buttonColor = PopupData.DefaultButtonColorHex.ToRgbColor();
            string formattedPrice = ShopManager.Instance.GetFormattedPrice(premiumItemId);
            string currencyCode = ShopManager.Instance.GetCurrencyCode(premiumItemId);
            View.DisplayDynamicButton(buttonColor, formattedPrice, currencyCode);
            bool showCurrentDiscount = ShopManager.Instance.PremiumItems.ContainsKey(premiumItemId) && PopupData.ShowDiscountAmount;

            if (showCurrentDiscount)
            {
                var premiumItem = ShopManager.Instance.PremiumItems[premiumItemId];
                Color? discountColor = PopupData.DiscountColorHex.ToRgbColor();
                var discountAmount = string.Format(PERCENTAGE_FORMAT, premiumItem.ItemDiscountAmount);
                View.DisplayDiscountImage(discountColor, discountAmount);
                // Special old price display for dynamic IAP promo popup
                {
                    int discountAmountInt = premiumItem.ItemDiscountAmount;
                    if (PopupData.ShowDiscountAmount && discountAmountInt > 0)
                    {
                        float priceForServer = 0;
                        // The currency symbol and grouping are stripped from the formatted price
                        // before it is parsed.
                        priceForServer = ParseFormattedPrice(formattedPrice);
                        // A discount of 25 gives 0.25. This is passed with the parsed price to
                        // MathUtil.GetPricePreDiscount, and the result is shown with two decimals,
                        // so 12.5 is displayed as "12.50".
                        float discountPercentage = (premiumItem.ItemDiscountAmount / 100f);
                        float priceBeforeDiscount = MathUtil.GetPricePreDiscount(priceForServer, discountPercentage);
                        View.SetOldPrice(priceBeforeDiscount.ToString("F2"));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only digits, dots and commas, then trims separators from both ends. The last
        /// remaining separator is read as the decimal point unless exactly three digits follow it,
        /// in which case it is treated as grouping. For example, "$1,234.56" gives 1234.56, "4,99
        /// €" gives 4.99, "1.234" gives 1234 and "Rs.99" gives 99. Null, empty or unparsable text
        /// yields 0, because TryParse sets its output to 0 on failure.
        /// </summary>
        private static float ParseFormattedPrice(string formattedPrice)
        {
            string number = Regex.Replace(formattedPrice ?? string.Empty, @"[^\d.,]", string.Empty).Trim('.', ',');
            int separator = number.LastIndexOfAny(new[] { '.', ',' });
            if (separator >= 0 && number.Length - separator - 1 != 3)
            {
                number = number.Substring(0, separator).Replace(".", string.Empty).Replace(",", string.Empty) + "." + number.Substring(separator + 1);
            }
            else
            {
                number = number.Replace(".", string.Empty).Replace(",", string.Empty);
            }
            float price;
            float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out price);
            return price;
        }

        private void DisplayCustomImageButton()
        {
            View.DisplayCustomImageButton(PopupData.ButtonImageTexture);
        }

        private void DisplayPromoPopup()
        {
            View.Show();
        }

        private void PositionPopupElements()
        {
            // All offsets come straight from the popup data, so each promotion positions its own
            // close button, action button and content image.
            Vector2 closeButtonPosition = new Vector2(PopupData.CloseButtonOffsetX, PopupData.CloseButtonOffsetY);
            Vector2 buttonPosition = new Vector2(PopupData.ButtonOffsetX, PopupData.ButtonOffsetY);
            Vector2 contentImagePosition = new Vector2(PopupData.ContentImageCenterOffsetX, PopupData.ContentImageCenterOffsetY);
            View.PositionPopupElements(closeButtonPosition, buttonPosition, contentImagePosition);
        }
    } 
}
