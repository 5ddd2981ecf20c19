/*
 * Timed powerup server data that adds a SpinsToAdd count.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class SpinsRegenerationPowerupServerData : TimedPowerupServerData
    {
        public int SpinsToAdd;
    }
}
