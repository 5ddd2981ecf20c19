/*
 * Analytics values for what opened the powerup store.
 */
namespace PirateKings.Managers.Analytics
{
    public enum PowerUpStoreOpenTrigger
    {
        NavButton, 
        PromoPopup
    }
}
