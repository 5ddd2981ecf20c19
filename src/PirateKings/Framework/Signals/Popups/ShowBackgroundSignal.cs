/*
 * Declares a strange signal carrying a background type and two unnamed boolean flags to listeners.
 */
using PirateKings.GUI.Darkbackground;
using strange.extensions.signal.impl;
using JetBrains.Annotations;

namespace PirateKings.Framework.Signals.Popups
{
    public class ShowBackgroundSignal : Signal<StrangeUguiDarkBackgrounds.BackgroundType, bool, bool>
    {
    }
}
