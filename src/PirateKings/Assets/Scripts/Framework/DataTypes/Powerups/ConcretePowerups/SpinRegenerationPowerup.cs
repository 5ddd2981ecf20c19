/*
 * A timed power-up built from its server data. It copies SpinsToAdd once, in the constructor.
 * Effect reads the remaining seconds from the TimedPowerup base on each call, so its text changes
 * as time passes.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    /// <summary>
    /// Timed power-up that adds SpinsToAdd spins at each spin regeneration.
    /// </summary>
    public class SpinRegenerationPowerup : TimedPowerup
    {
        public SpinRegenerationPowerup(SpinsRegenerationPowerupServerData data) : base(data)
        {
            SpinsToAdd = data.SpinsToAdd;
        }

        public int SpinsToAdd { get; private set; }

        public override string Effect
        {
            get { return string.Format("{0} spins per regeneration for {1}s", SpinsToAdd, RemainingSeconds); }
        }
    }
}
