/*
 * Declares a strange signal carrying one boolean flag to its listeners.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class ShowLoaderSignal : Signal<bool> {}
}
