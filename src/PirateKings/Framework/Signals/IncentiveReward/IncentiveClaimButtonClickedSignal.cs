/*
 * Declares a strange signal that dispatches a ChestsTriggerController.ChestPrizeType value to its
 * listeners.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class IncentiveClaimButtonClickedSignal : Signal<ChestsTriggerController.ChestPrizeType>
    {
    }
}
