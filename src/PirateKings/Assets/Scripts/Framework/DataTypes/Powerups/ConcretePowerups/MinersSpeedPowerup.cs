using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    /// <summary>
    /// Untimed power-up: once bought, the completed islands' miners work Multiplier times faster.
    /// The server says whether it is already on.
    /// </summary>
    public class MinersSpeedPowerup : PowerupBase
    {
        public MinersSpeedPowerup(MinersSpeedPowerupServerData data) : base(data)
        {
            Multiplier = data.Multiplier;
            IsActive = data.IsActive;
        }

        public float Multiplier { get; private set; }

        public override string Effect
        {
            get { return string.Format("miners work x{0} faster", Multiplier); }
        }
    }
}
