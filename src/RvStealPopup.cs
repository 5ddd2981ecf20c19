/*
 * Requests a rewarded video for the steal placement. It takes the play-video signal from the
 * gameplay context, sets its placement and trigger, and dispatches it.
 */
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class RvStealPopup : AbstractActionPopup
{
    public void PlayVideo()
    {
        PlayIncentiveVideoSignal playIncentiveVideoSignal = MideRel.JellyServiceLocator.GameplayContext.GetInstance<PlayIncentiveVideoSignal>();
        playIncentiveVideoSignal.Placement = RewardedVideoPlacementType.StealRV;
        playIncentiveVideoSignal.Trigger = IncentiveTrigger.Steal;
        playIncentiveVideoSignal.Dispatch();
    }
}
