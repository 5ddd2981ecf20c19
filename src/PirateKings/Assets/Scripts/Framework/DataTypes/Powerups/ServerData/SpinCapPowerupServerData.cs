/*
 * Timed powerup server data that adds an integer spin Cap.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class SpinCapPowerupServerData : TimedPowerupServerData
    {
        public int Cap;
    }
}
