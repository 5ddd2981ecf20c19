using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Data of a shown promo popup: the downloaded images, the layout offsets and the action the
    /// button takes, as the server's promotional data described them.
    /// </summary>
    public class PromoPopupData : PopupData
    {
        public Texture2D ContentImageTexture { get; set; }
        public Texture2D ButtonImageTexture { get; set; }
        public PromotionalPopupType PopupType { get; set; }
        public string PremiumItemId { get; set; }
        public InAppType PremiumItemType { get; set; }
        public string PromotionId { get; set; }
        public string ExtraData { get; set; }
        public string DefaultButtonColorHex { get; set; }
        public string DiscountColorHex { get; set; }
        public bool ShowDiscountAmount { get; set; }
        public bool ShowOldPrice { get; set; }
        public bool UseDynamicIapButton { get; set; }
        public float CloseButtonOffsetX { get; set; }
        public float CloseButtonOffsetY { get; set; }
        public float ButtonOffsetX { get; set; }
        public float ButtonOffsetY { get; set; }
        public float ContentImageCenterOffsetX { get; set; }
        public float ContentImageCenterOffsetY { get; set; }
        public string AppleIapItemIdsRestriction { get; set; }
        public string GoogleIapItemIdsRestriction { get; set; }
    }
}
