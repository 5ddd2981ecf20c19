/*
 * Event bus for popup requests keyed by PopupNamesType: RequestPopup pairs with the
 * StrangePopupRequested event.
 */
using PirateKings.Framework.DataTypes;
using System;

namespace PirateKings.Game.Events
{
    public interface IPirateKingsStrangeEventBus
    {
        event Action<PopupNamesType> StrangePopupRequested;

        void RequestPopup(PopupNamesType popupName);
    }
}
