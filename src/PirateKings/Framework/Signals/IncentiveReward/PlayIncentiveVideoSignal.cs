/*
 * Declares a payloadless strange signal whose fields hold the trigger, the placement and an
 * optional funnel index.
 */
using PirateKings.Managers.Analytics;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class PlayIncentiveVideoSignal : Signal
    {
        public IncentiveTrigger Trigger;

        public RewardedVideoPlacementType Placement;

        public int? OutOfSpinFunnelIndex;
    }
}
