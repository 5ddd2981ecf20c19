/*
 * Powerup server data with a float Multiplier and an IsActive flag.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class MinersSpeedPowerupServerData : PowerupServerData
    {
        public float Multiplier;
        public bool IsActive;
    }
}
