/// <summary>
/// What opened the premium store, with the promo and special-offer details the store-open and
/// purchase events carry.
/// </summary>
public class PremiumStoreAnalytics
{
    /// <summary>The buttons that open the store; their names arrive as strings from scene buttons.</summary>
    public enum OpenStoreButton
    {
        MenuButton,
        MenuSpins,
        MenuCash,
        TopBar,
        PromoIcon,
        PromoPopup,
    }

    public PremiumStoreAnalytics(OpenStoreButton openingTrigger, string extraData, string specialOfferId, string specialOfferTimer)
    {
        OpeningTrigger = openingTrigger;
        ExtraData = extraData;
        SpecialOfferId = specialOfferId;
        SpecialOfferTimer = specialOfferTimer;
    }

    public OpenStoreButton OpeningTrigger { get; private set; }
    public string ExtraData { get; private set; }
    public string SpecialOfferId { get; private set; }
    public string SpecialOfferTimer { get; private set; }
}
