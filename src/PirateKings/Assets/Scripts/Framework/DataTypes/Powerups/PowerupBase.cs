using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    /// <summary>
    /// A power-up built from its server data: store name, description, premium item and whether it
    /// is running. Activate switches it on and tells the listeners.
    /// </summary>
    public abstract class PowerupBase : IDisposable
    {
        protected PowerupBase(PowerupServerData data)
        {
            Type = TypeOf(data);
            Name = data.PowerupName;
            Description = data.Description;
            PremiumItemID = data.PremiumItemID;
            IndexAtStore = data.IndexAtStore;
        }

        public event Action<PowerupType> Activated;

        public PowerupType Type { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string PremiumItemID { get; private set; }
        public int IndexAtStore { get; private set; }
        public bool IsActive { get; protected set; }

        /// <summary>What the power-up does to the game's numbers, as the player reads it.</summary>
        public virtual string Effect
        {
            get { return Description; }
        }

        public virtual void Activate()
        {
            IsActive = true;
            Debugger.Log(string.Format("Power-up {0} active: {1}", Name, Effect));
            Activated.SafeInvoke(Type);
        }

        public virtual void Dispose()
        {
            Activated = null;
        }

        private static PowerupType TypeOf(PowerupServerData data)
        {
            if (data is CashMultiplierPowerupServerData) { return PowerupType.CashMultiplier; }
            if (data is SpinCapPowerupServerData) { return PowerupType.SpinCap; }
            if (data is SpinsRegenerationPowerupServerData) { return PowerupType.SpinRegeneration; }
            return PowerupType.MinersSpeed;
        }
    }
}
