/*
 * Adds a full duration and the remaining seconds to the base powerup server data.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class TimedPowerupServerData : PowerupServerData
    {
        public int DurationInSeconds;
        public int RemainingSeconds;
    }
}
