using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    /// <summary>
    /// Timed power-up that multiplies the cash won on the wheel by Multiplier.
    /// </summary>
    public class CashMultiplierPowerup : TimedPowerup
    {
        public CashMultiplierPowerup(CashMultiplierPowerupServerData data) : base(data)
        {
            Multiplier = data.Multiplier;
        }

        public int Multiplier { get; private set; }

        public override string Effect
        {
            get { return string.Format("wheel cash x{0} for {1}s", Multiplier, RemainingSeconds); }
        }
    }
}
