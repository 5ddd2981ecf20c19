/*
 * Declares a strange signal carrying PromotionalPopupData, with a separate Trigger field set on
 * the signal instance.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class PromoPopupDataReceivedSignal : Signal<PromotionalPopupData>
    {
        public PromoPopupTriggerType Trigger;
    }
}
