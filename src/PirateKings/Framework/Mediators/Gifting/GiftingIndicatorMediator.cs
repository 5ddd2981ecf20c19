/*
 * Mediator for the gifts icon. It passes every value of the gifting manager's observable new-gifts
 * flag to the view's notification badge. On a click it records the nav-button trigger for
 * analytics and then dispatches the open-gifting signal with "NavButton".
 */
using System;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Framework.Signals.Gifting;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Gifting;
using strange.extensions.mediation.impl;
using UniRx;

namespace PirateKings.Framework.Mediators.Gifting
{
    /// <summary>
    /// Shows whether new gifts wait and opens the gifts screen when the icon is clicked.
    /// </summary>
    public class GiftingIndicatorMediator : Mediator
    {
        private const string OPEN_TRIGGER = "NavButton";

        [Inject]
        public GiftingIndicatorView View { get; set; }

        [Inject]
        public IGiftingManager GiftingManager { get; set; }

        [Inject]
        public OpenGiftingViewSignal OpenGiftingViewSignal { get; set; }

        /// <summary>
        /// Holds the observable subscription made in OnRegister. OnRemove disposes and clears it,
        /// so new values no longer reach the view after removal.
        /// </summary>
        private IDisposable _subscription;

        public override void OnRegister()
        {
            base.OnRegister();
            View.Clicked += OnClicked;
            _subscription = GiftingManager.HasNewGifts.Subscribe(OnHasNewGiftsChanged);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.Clicked -= OnClicked;
            if (_subscription != null)
            {
                _subscription.Dispose();
                _subscription = null;
            }
        }

        private void OnHasNewGiftsChanged(bool hasNew)
        {
            if (hasNew)
            {
                Debugger.Log("[Gifts] You have new gifts");
            }
            View.SetNewGiftsNotification(hasNew);
        }

        private void OnClicked()
        {
            // Set before the dispatch, so whatever handles the signal already sees this trigger.
            AnalyticsManager.GiftOpenTrigger = GiftOpenTriggerType.NavButtonGift;
            OpenGiftingViewSignal.Dispatch(OPEN_TRIGGER);
        }
    }
}
