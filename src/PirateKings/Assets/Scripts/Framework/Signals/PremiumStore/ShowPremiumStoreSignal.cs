/*
 * Declares a strange signal carrying a data object with the in-app type, analytics extra data, the
 * button that opened the store, and promo popup extra text.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.PremiumStore
{
    public class ShowPremiumStoreSignal : Signal<ShowPremiumStoreSignalData> { }

    public class ShowPremiumStoreSignalData
    {
        public InAppType InAppType { get; set; }
        public AnalyticsManager.ExtraData StoreButtonId { get; set; }
        public PremiumStoreAnalytics.OpenStoreButton ButtonUsedToOpenStore { get; set; }
        public string PromoPopupExtraData { get; set; }
    }
}
