/*
 * Timed powerup server data that adds an integer Multiplier.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class CashMultiplierPowerupServerData : TimedPowerupServerData
    {
        public int Multiplier;
    }
}
