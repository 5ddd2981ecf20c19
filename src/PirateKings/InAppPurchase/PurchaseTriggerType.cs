/*
 * Where a purchase was started from; None is value 0, the default.
 */
namespace PirateKings.InAppPurchase
{
    public enum PurchaseTriggerType
    {
        None,
        Store,
        PromoPopup,
        Popup,
        SlotMachine,
        WebPage,
        MyIslands,
        PowerupNavButton
    }
}
