/*
 * Lets power-up code notify listeners without knowing who they are. Each Report method raises the
 * matching event with the power-up type, going through SafeInvoke rather than calling the delegate
 * directly.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;

namespace PirateKings.Game.Events
{
    /// <summary>
    /// Relays power-up purchase results and the before-animation hook to their listeners.
    /// </summary>
    public class PowerupsEventBus : IPowerupsEventBus
    {
        public event Action<PowerupType> PowerupSuccessfullyPurchased;
        public event Action<PowerupType> PowerupPurchaseFailed;
        public event Action<PowerupType> BeforePowerupAnimationBegins;

        public void ReportBeforePowerupAnimationBegins(PowerupType powerup)
        {
            BeforePowerupAnimationBegins.SafeInvoke(powerup);
        }

        /// <summary>
        /// Success and failure are separate events, so a listener subscribes only to the outcome it
        /// handles.
        /// </summary>
        public void ReportPowerupSucccessfullyPurchased(PowerupType powerup)
        {
            PowerupSuccessfullyPurchased.SafeInvoke(powerup);
        }

        public void ReportPowerupPurchaseFailed(PowerupType powerup)
        {
            PowerupPurchaseFailed.SafeInvoke(powerup);
        }
    }
}
