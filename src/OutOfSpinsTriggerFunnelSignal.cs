using PirateKings.Input;
using strange.extensions.signal.impl;

// ReSharper disable once CheckNamespace - Backward Compatability, being accessed by code, this is a legacy signal
public class OutOfSpinsTriggerFunnelSignal : Signal
{
    /// <summary>
    /// Holds an input lock together with the funnel step index, both set before dispatch.
    /// </summary>
    public InputLockObject InputLock;
    public int FunnelIndex;
}
