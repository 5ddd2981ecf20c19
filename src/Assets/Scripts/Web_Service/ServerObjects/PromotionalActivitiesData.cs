/*
 * Data shapes for server-driven promotions. NavigationIconData describes a navigation icon with an
 * optional countdown. PromotionalPopupData describes a popup's images, type, purchasable item,
 * layout offsets, colors and navigation-button options. Neither type has behavior.
 */
using System;

namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class NavigationIconData
    {
        public string ContentImageURL;
        public PromotionalIconType PromotionType;
        public bool TimerEnabled;
        public int RemainingTimeInSec;
        public NavigationIconType Type;
    }

    public class PromotionalPopupData
    {
        public string ActionButtonImageURL;
        public string ContentImageURL;
        public string PromotionId;
        public PromotionalPopupType PromotionalPopupType;
        public InAppType PremiumItemType;
        public string ExtraData;
        public PromotionalBehaviorType Behavior;
        public PromotionalBackgroundType BackgroundType;
        public float CloseButtonOffsetX;
        public float CloseButtonOffsetY;
        public float CenterPopupOffsetX;
        public float CenterPopupOffsetY;
        public float ButtonOffsetX;
        public float ButtonOffsetY;
        public bool ShowOldPrice;
        public bool ShowDiscountAmount;
        /// <summary>
        /// Colors are held as hex strings, not parsed color values.
        /// </summary>
        public string ButtonColorHex;
        public string DiscountColorHex;
        /// <summary>
        /// Store restrictions are single strings, one for each store.
        /// </summary>
        public string AppleIAPItemIDsRestriction;
        public string GoogleIAPItemIDsRestriction;
        public PromotionalPopupGiftType GiftType;
        public bool ShowNavButton;
        public bool NavButtonShowPopupBeforeSale;
        public string NavButtonUrl;       
        public int PromoPopupTimeLeftSecs;
        public bool UseDynamicIAPButton;
        public bool NavButtonShowTimer;
    }
}
