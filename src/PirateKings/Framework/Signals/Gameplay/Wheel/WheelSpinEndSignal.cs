/*
 * Declares a strange signal carrying one WheelSegmentEconomy value to its listeners.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Gameplay.Wheel
{
    public class WheelSpinEndSignal : Signal<WheelSegmentEconomy>
    {
    }
}
