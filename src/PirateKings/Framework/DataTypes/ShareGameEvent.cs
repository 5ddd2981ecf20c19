namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// What the player was doing when asking to share the game; picks the share text.
    /// </summary>
    public enum ShareGameEvent
    {
        MainMenuClick,
        PromoPopupClick,
        AttackDamage,
        AttackDestroy,
        AttackShield,
        Steal,
    }
}
