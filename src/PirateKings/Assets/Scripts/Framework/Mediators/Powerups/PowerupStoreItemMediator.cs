/*
 * Binds one timed powerup's store tile to the powerup manager and to shop prices. On register it
 * looks up the powerup for View.PowerupType as a TimedPowerup, subscribes to its Activated and
 * Stopped events and to the view's buy button, and fills the tile with the icon, the formatted
 * price and the timer state. Disabling drops the subscriptions. Enabling subscribes again and
 * refreshes the tile, so a tile that was hidden while the powerup changed state shows the current
 * state. Buying only dispatches BuyPowerupSignal with the tile's icon, type and trigger; this
 * mediator performs no purchase itself.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Managers.Analytics;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Powerups
{
    public class PowerupStoreItemMediator : Mediator
    {
        #region Dependency Injection

        [Inject]
        public PowerupIconsData PowerupIconsData { get; set; }

        [Inject]
        public PowerupStoreItemView View { get; set; }

        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        [Inject]
        public BuyPowerupButtonClickSignal BuyPowerupSignal { get; set; }

        #endregion Dependency Injection

        #region Member Fields

        /// <summary>
        /// Resolved once in OnRegister; OnEnabled uses null here to tell that registration has not
        /// happened yet.
        /// </summary>
        private TimedPowerup _powerup;

        #endregion Member Fields

        #region IMediator Implementation

        public override void OnRegister()
        {
            base.OnRegister();

            _powerup = PowerupManager.GetPowerUp(View.PowerupType) as TimedPowerup;

            SubscribeToEvents();
            SetView();
        }

        void SetView()
        {
            // The icon is picked from PowerupIconsData by the powerup's Type.
            View.SetView(_powerup, PowerupIconsData[_powerup.Type]);

            string currency = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetCurrencyCode(_powerup.PremiumItemID);
            string formattedPrice = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(_powerup.PremiumItemID);
            PremiumItem premiumItem = null;
            // TryGetValue leaves premiumItem null when the shop has no entry for PremiumItemID,
            // and the view then receives null.
            JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.TryGetValue(_powerup.PremiumItemID, out premiumItem);
            View.SetItemPrice(formattedPrice, currency, premiumItem);

            // An active powerup resumes its countdown from RemainingSeconds out of
            // DurationInSeconds; otherwise the tile shows the stopped state.
            if (_powerup.IsActive)
            {
                View.StartPowerup(_powerup.RemainingSeconds, _powerup.DurationInSeconds);
            } else
            {
                View.StopPowerup();
            }
        }

        void SubscribeToEvents()
        {
            // These additions have no removal before them, so repeated calls must be paired with
            // UnsubscribeFromEvents, as OnEnabled does.
            _powerup.Stopped += OnPowerupStopped;
            _powerup.Activated += OnPowerupActivated;
            View.BuyButtonClicked += OnBuyPowerupClicked;
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnsubscribeFromEvents();
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            // Until OnRegister has set _powerup there is nothing to subscribe to or display, so
            // enabling does nothing.
            if (_powerup == null)
            {
                return;
            }
            // Unsubscribing first stops each handler from being attached twice if it is still
            // attached, for example right after OnRegister.
            UnsubscribeFromEvents();
            SubscribeToEvents();
            SetView();
        }

        void UnsubscribeFromEvents()
        {
            _powerup.Stopped -= OnPowerupStopped;
            _powerup.Activated -= OnPowerupActivated;
            View.BuyButtonClicked -= OnBuyPowerupClicked;
        }

        #endregion IMediator Implementation

        #region Event Handling

        void OnPowerupActivated(PowerupType powerupType)
        {
            // The event's type argument is ignored; the timer restarts from this tile's own
            // powerup.
            View.StartPowerup(_powerup.RemainingSeconds, _powerup.DurationInSeconds);
        }

        void OnPowerupStopped(PowerupType powerupType)
        {
            View.StopPowerup();
        }

        void OnBuyPowerupClicked()
        {
            // The purchase trigger is fixed to PowerupNavButton for every tile.
            BuyPowerupButtonClickSignalData data = new BuyPowerupButtonClickSignalData
            {
                PowerupIcon = View.Icon,
                PowerupType = View.PowerupType,
                PurchaseTriggerType = PirateKings.InAppPurchase.PurchaseTriggerType.PowerupNavButton
            };
            BuyPowerupSignal.Dispatch(data);
        }

        #endregion Event Handling
    }
}
