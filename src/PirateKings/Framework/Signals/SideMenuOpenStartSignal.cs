/*
 * Declares a strange signal carrying one MainMenuStateType value to its listeners.
 */
using PirateKings.GUI.MainMenu;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals
{
    public class SideMenuOpenStartSignal : Signal<MainMenuStateType> { }
}
