/*
 * Declares a strange signal carrying a string, a boolean and a float to listeners.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class ShowTextMessageSignal : Signal<string, bool, float> {}
}
