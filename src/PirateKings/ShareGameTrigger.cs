namespace PirateKings
{
    /// <summary>
    /// Where a game share started, as reported to analytics.
    /// </summary>
    public enum ShareGameTrigger
    {
        MenuButton,
        PromoPopup,
        Attack,
        Steal,
    }
}
