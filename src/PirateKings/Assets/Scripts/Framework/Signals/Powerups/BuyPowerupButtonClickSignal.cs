/*
 * Declares a strange signal whose single payload bundles the powerup type, the icon GameObject and
 * the purchase trigger type of a buy-button click.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.InAppPurchase;
using strange.extensions.signal.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Signals.Powerups
{
    public class BuyPowerupButtonClickSignal : Signal<BuyPowerupButtonClickSignalData> { }
    public class BuyPowerupButtonClickSignalData
    {
        public PowerupType PowerupType { get; set; }

        public GameObject PowerupIcon { get; set; }

        public PurchaseTriggerType PurchaseTriggerType { get; set; }
    }
}
