/*
 * A powerup that counts down once per second after activation and stops itself at zero, raising
 * Stopped with its type. Activate and Stop return early when the powerup is already in the
 * matching state. Stop and Dispose both detach the per-second tick.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    public class TimedPowerup : PowerupBase
    {
        public TimedPowerup(TimedPowerupServerData data) : base(data)
        {
            DurationInSeconds = data.DurationInSeconds;
            RemainingSeconds = data.RemainingSeconds;
        }

        public event Action<PowerupType> Stopped;

        public int DurationInSeconds { get; set; }
        public int RemainingSeconds { get; set; }

        public override void Activate()
        {
            if (IsActive)
            {
                return;
            }

            // Example with a 60-second duration: 0 remaining restarts at 60, and 15 remaining
            // resumes at 15.
            if (RemainingSeconds <= 0)
            {
                RemainingSeconds = DurationInSeconds;
            }

            JellyServiceLocator.CoroutineService.EachSecond += CoroutineService_EachSecond;
            base.Activate();
        }

        public virtual void Stop()
        {
            if (!IsActive)
            {
                return;
            }

            JellyServiceLocator.CoroutineService.EachSecond -= CoroutineService_EachSecond;
            IsActive = false;
            Stopped.SafeInvoke(Type);
        }

        private void CoroutineService_EachSecond()
        {
            // The tick that brings the count to 0 or below stops the powerup and unsubscribes it.
            RemainingSeconds--;

            if (RemainingSeconds <= 0)
            {
                Stop();
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            JellyServiceLocator.CoroutineService.EachSecond -= CoroutineService_EachSecond;
        }
    }
}
