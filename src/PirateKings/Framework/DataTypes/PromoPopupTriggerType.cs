namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// What brought up a promo popup: the login intro queue or a tap on the promo nav button.
    /// </summary>
    public enum PromoPopupTriggerType
    {
        Intro,
        NavButton,
    }
}
