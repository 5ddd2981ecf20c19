using strange.extensions.signal.impl;

// ReSharper disable once CheckNamespace - Backward Compatability, being accessed by code, this is a legacy signal
public class IncentiveRewardRecivedSignal : Signal<VideoBonusClaimResponse>
{
}
