using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// Checks received promotional data before any download: empty data and the tutorial are quiet
    /// skips; a missing image, a missing button image, an in-app promo without its item or a
    /// redirect without its link make it invalid. An in-app promo names its premium item in
    /// ExtraData.
    /// </summary>
    public class PromoValidationData
    {
        private readonly List<string> _errors = new List<string>();

        public bool PromoDataEmpty { get; private set; }
        public bool IsInTutorial { get; private set; }
        public string PremiumItemId { get; private set; }

        public bool IsValid
        {
            get { return !PromoDataEmpty && _errors.Count == 0; }
        }

        public static PromoValidationData FromPromoData(PromotionalPopupData promoData, bool isTutorial)
        {
            var data = new PromoValidationData { IsInTutorial = isTutorial };
            data.PromoDataEmpty = promoData == null || (string.IsNullOrEmpty(promoData.PromotionId) && string.IsNullOrEmpty(promoData.ContentImageURL));
            if (data.PromoDataEmpty) { return data; }

            var type = promoData.PromotionalPopupType;
            bool isIap = type == PromotionalPopupType.InAppPurchase;
            if (isIap) { data.PremiumItemId = promoData.ExtraData; }

            if (string.IsNullOrEmpty(promoData.ContentImageURL))
            {
                data._errors.Add("content image URL is missing");
            }
            bool needsButtonImage = type != PromotionalPopupType.NoButton && !(isIap && promoData.UseDynamicIAPButton);
            if (needsButtonImage && string.IsNullOrEmpty(promoData.ActionButtonImageURL))
            {
                data._errors.Add("button image URL is missing");
            }
            if (isIap && string.IsNullOrEmpty(data.PremiumItemId))
            {
                data._errors.Add("in-app promo names no premium item");
            }
            if (type == PromotionalPopupType.Redirect && string.IsNullOrEmpty(promoData.ExtraData))
            {
                data._errors.Add("redirect promo has no link");
            }
            return data;
        }

        public string GetErrorValidationString()
        {
            return "Promotional popup data invalid: " + string.Join(", ", _errors);
        }
    }
}
