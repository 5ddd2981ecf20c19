using PirateKings.Framework.DataTypes;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class ClosePopupRequestSignal : Signal<PopupNamesType> { } //replacement signal, share it with all old popups (before strange)
}
