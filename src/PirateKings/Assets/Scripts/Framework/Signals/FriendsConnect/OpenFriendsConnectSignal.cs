/*
 * Declares a strange signal that passes one string to its listeners.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect
{
    public class OpenFriendsConnectSignal : Signal<string>
    {
    }
}
