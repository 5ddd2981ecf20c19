using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using strange.extensions.signal.impl;

// ReSharper disable once CheckNamespace - Backward Compatability, being accessed by code, this is a legacy signal
public class UpdateIncetiveRewardSignal : Signal
{
    /// <summary>
    /// The prize type and amount are set as fields before the signal is dispatched.
    /// </summary>
    public ChestsTriggerController.ChestPrizeType PrizeType;
    public int Amount;
}
