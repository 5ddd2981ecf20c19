/*
 * Analytics values for where a gift screen was opened from.
 */
namespace PirateKings.Managers.Analytics
{
    public enum GiftOpenTriggerType
    {
        PopUp,
        NavButtonGift
    }
}
