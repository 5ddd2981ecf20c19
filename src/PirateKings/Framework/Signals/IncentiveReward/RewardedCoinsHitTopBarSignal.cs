/*
 * Declares a strange signal with no payload; listeners are invoked without arguments.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
	public class RewardedCoinsHitTopBarSignal : Signal
	{

	}
}
