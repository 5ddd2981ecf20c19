using System;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;

namespace PirateKings.Game.Events
{
    /// <summary>
    /// Relays popup requests by name to whoever listens (the popup manager of the gameplay context).
    /// </summary>
    public class PirateKingsesStrangeEventBus : IPirateKingsStrangeEventBus
    {
        public event Action<PopupNamesType> StrangePopupRequested;

        public void RequestPopup(PopupNamesType popupName)
        {
            StrangePopupRequested.SafeInvoke(popupName);
        }
    }
}
