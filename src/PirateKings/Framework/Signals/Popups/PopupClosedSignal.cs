/*
 * Declares a strange signal carrying one PopupNamesType value to its listeners.
 */
using PirateKings.Framework.DataTypes;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class PopupClosedSignal : Signal<PopupNamesType> {}
}
