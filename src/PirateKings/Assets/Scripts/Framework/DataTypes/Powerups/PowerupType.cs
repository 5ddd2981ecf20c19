namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    /// <summary>
    /// The power-ups the store sells.
    /// </summary>
    public enum PowerupType
    {
        CashMultiplier,
        MinersSpeed,
        SpinCap,
        SpinRegeneration,
    }
}
