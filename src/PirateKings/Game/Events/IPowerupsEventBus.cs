/*
 * Event bus for powerup purchases and animations, with each event carrying the PowerupType
 * involved. Success and failure are separate events, and ReportPowerupSucccessfullyPurchased is
 * spelled with three c's.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using System;

namespace PirateKings.Game.Events
{
    public interface IPowerupsEventBus
    {
        event Action<PowerupType> PowerupSuccessfullyPurchased;
        event Action<PowerupType> PowerupPurchaseFailed;
        event Action<PowerupType> BeforePowerupAnimationBegins;

        void ReportBeforePowerupAnimationBegins(PowerupType powerup);
        void ReportPowerupSucccessfullyPurchased(PowerupType powerup);
        void ReportPowerupPurchaseFailed(PowerupType powerup);
    }
}
