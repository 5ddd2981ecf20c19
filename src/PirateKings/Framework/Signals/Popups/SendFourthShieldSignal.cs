/*
 * Declares a strange signal that passes a single string to its listeners.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class SendFourthShieldSignal : Signal<string>
    {

    }
}
