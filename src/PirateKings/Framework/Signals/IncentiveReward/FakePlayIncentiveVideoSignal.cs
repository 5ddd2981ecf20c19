/*
 * Declares a payloadless strange signal whose members carry the incentive trigger, the placement,
 * an optional out-of-spin funnel index and a real-request flag. Further members hold the prize
 * type plus an amount, a pirate avatar id and an avatar version, any of which may be null.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using PirateKings.Managers.Analytics;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    using JetBrains.Annotations;

    public class FakePlayIncentiveVideoSignal : Signal
    {
        public IncentiveTrigger Trigger;

        public RewardedVideoPlacementType Placement;

        public int? OutOfSpinFunnelIndex;

        public bool MakeRealRequest { get; set; }

        #region Pirate avatar revealing

        public ChestsTriggerController.ChestPrizeType PrizeType { get; set; }

        [CanBeNull]
        public int? Amount { get; set; }

        [CanBeNull]
        public string PirateAvatarId { get; set; }

        [CanBeNull]
        public int? PirateAvatarVersion { get; set; }
        #endregion
    }
}
