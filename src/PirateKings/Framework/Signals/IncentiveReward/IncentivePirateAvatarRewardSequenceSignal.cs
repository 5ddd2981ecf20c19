/*
 * Declares a payloadless strange signal holding a server response set through Configure.
 * SourceServerResponse stays unset until Configure is called.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    using JetBrains.Annotations;

    public class IncentivePirateAvatarRewardSequenceSignal : Signal
    {
        public void Configure([NotNull] VideoBonusClaimResponse serverResponse)
        {
            SourceServerResponse = serverResponse;
        }

        [NotNull]
        public VideoBonusClaimResponse SourceServerResponse { get; private set; }
    }
}
