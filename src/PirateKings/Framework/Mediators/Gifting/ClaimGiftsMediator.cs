/*
 * Mediator for the claim panel. Each enable shows a loading state and requests the user's gifts,
 * then lists only the valid, unclaimed ones in sorted order, or switches to the empty state. It
 * also listens on the gifting event bus. When a successful claim leaves no unclaimed gifts it
 * shows the empty state, and when the gifts screen closes it closes this view while it is active.
 */
using System.Collections.Generic;
using MideRel;
using PirateKings.Framework.Views.Gifting;
using PirateKings.Game.Events;
using PirateKings.Managers.Gifting;
using strange.extensions.mediation.impl;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Mediators.Gifting
{
    /// <summary>
    /// Fetches the player's received gifts each time the claim panel opens and lists them.
    /// </summary>
    public class ClaimGiftsMediator : Mediator
    {
        [Inject]
        public ClaimGiftsView View { get; set; }

        [Inject]
        public IGiftingManager GiftingManager { get; set; }

        [Inject]
        public IGiftingEventBus GiftingEventBus { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            GiftingEventBus.GiftClaimed += OnGiftClaimed;
            GiftingEventBus.GiftsScreenClosed += OnGiftsScreenClosed;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            GiftingEventBus.GiftClaimed -= OnGiftClaimed;
            GiftingEventBus.GiftsScreenClosed -= OnGiftsScreenClosed;
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            View.SwitchToLoadingGiftsMode();
            GiftingManager.GetUserGifts(OnGiftsReceived);
        }

        private void OnGiftsReceived(List<GiftData> gifts)
        {
            // Old items are cleared first, so a reload does not add to the previous list.
            View.ClearGiftData();
            var shown = new List<GiftData>();
            // A null result is treated like an empty one and leads to the no-gifts state.
            if (gifts != null)
            {
                foreach (var gift in gifts)
                {
                    if (gift.IsValid && !gift.IsClaimed)
                    {
                        shown.Add(gift);
                    }
                }
            }

            if (shown.Count == 0)
            {
                Debugger.Log("[Gifts] No gifts to claim");
                View.SwitchToHasNoGiftsMode();
                return;
            }

            // Sorted with GiftData's default comparison, so the order given by the manager is not
            // kept.
            shown.Sort();
            Debugger.Log(string.Format("[Gifts] {0} gifts to claim", shown.Count));
            foreach (var gift in shown)
            {
                View.AddGiftItem(gift);
            }
            View.SwitchToGiftsListMode();
        }

        /// <summary>
        /// A failed claim only logs a warning. A successful one switches to the empty state only
        /// when the manager reports no unclaimed gifts and the panel is active; otherwise the list
        /// is not changed here.
        /// </summary>
        private void OnGiftClaimed(GiftData gift, bool success)
        {
            if (!success)
            {
                Debugger.Log("[Gifts] The gift could not be claimed", Debugger.LogLevelType.Warn);
            }
            else if (!GiftingManager.HasUnclaimedGifts && gameObject.activeInHierarchy)
            {
                View.SwitchToHasNoGiftsMode();
            }
        }

        private void OnGiftsScreenClosed()
        {
            if (gameObject.activeInHierarchy)
            {
                View.Close();
            }
        }
    }
}
