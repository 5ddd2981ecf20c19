/*
 * Declares a strange signal that carries one PirateAvatarLocationType value to its listeners.
 */
using PirateKings.Game.MyPirateAvatar.DataTypes;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.PirateAvatars
{
    public class PlayerPirateAvatarLocationChangedSignal : Signal<PirateAvatarLocationType> { }
}
