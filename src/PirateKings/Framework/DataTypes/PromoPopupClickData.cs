using Assets.Scripts.Web_Service.ServerObjects;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// What a press on a promo popup's action button carries to the command that routes it.
    /// </summary>
    public class PromoPopupClickData
    {
        public PromotionalPopupType PopupType { get; set; }
        public string PremiumItemId { get; set; }
        public InAppType PremiumItemType { get; set; }
        public string ExtraData { get; set; }
        public string PromotionId { get; set; }
        public string AppleIapItemIdsRestriction { get; set; }
        public string GoogleIapItemIdsRestriction { get; set; }
        /// <summary>Game time (Time.time) when the popup was shown.</summary>
        public float ShownAtTime { get; set; }
    }
}
