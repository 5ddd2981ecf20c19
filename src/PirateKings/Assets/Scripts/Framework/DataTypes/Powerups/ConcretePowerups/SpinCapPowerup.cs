using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    /// <summary>
    /// Timed power-up that raises the spin bar's capacity to Cap.
    /// </summary>
    public class SpinCapPowerup : TimedPowerup
    {
        public SpinCapPowerup(SpinCapPowerupServerData data) : base(data)
        {
            Cap = data.Cap;
        }

        public int Cap { get; private set; }

        public override string Effect
        {
            get { return string.Format("spin bar holds {0} spins for {1}s", Cap, RemainingSeconds); }
        }
    }
}
