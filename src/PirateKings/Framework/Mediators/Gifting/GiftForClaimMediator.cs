/*
 * Mediator for one gift row. A claim click asks the gifting manager to claim the row's gift and
 * marks the row as in progress; the bus's GiftClaimed event then ends the claim. Every row hears
 * every GiftClaimed event, so the pending flag and the gift check keep a row from reacting to
 * claims made by other rows.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Game.Events;
using PirateKings.Managers.Gifting;
using strange.extensions.mediation.impl;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Mediators.Gifting
{
    /// <summary>
    /// Claims the gift of one row and marks the row claimed when the claim succeeds.
    /// </summary>
    public class GiftForClaimMediator : Mediator
    {
        [Inject]
        public GiftForClaimView View { get; set; }

        [Inject]
        public IGiftingManager GiftingManager { get; set; }

        [Inject]
        public IGiftingEventBus GiftingEventBus { get; set; }

        /// <summary>
        /// True from the claim request until a matching GiftClaimed event arrives. Repeated clicks
        /// are ignored while it is true.
        /// </summary>
        private bool _isClaiming;

        public override void OnRegister()
        {
            base.OnRegister();
            View.ClaimClicked += OnClaimClicked;
            GiftingEventBus.GiftClaimed += OnGiftClaimed;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.ClaimClicked -= OnClaimClicked;
            GiftingEventBus.GiftClaimed -= OnGiftClaimed;
        }

        private void OnClaimClicked()
        {
            var gift = View.GiftData;
            // Skips rows without a gift, gifts that are already claimed, and rows with a claim
            // already pending.
            if (gift == null || gift.IsClaimed || _isClaiming)
            {
                return;
            }
            _isClaiming = true;
            View.SetClaimInProgress();
            GiftingManager.ClaimGift(gift.GiftId);
        }

        private void OnGiftClaimed(GiftData gift, bool success)
        {
            if (!_isClaiming)
            {
                return;
            }
            // A null gift in the event is accepted by every row with a pending claim. A non-null
            // one must match this row's gift under !=.
            if (gift != null && gift != View.GiftData)
            {
                return;
            }
            _isClaiming = false;
            // The view gets the result either way, so a failed claim also ends the pending state.
            View.SetClaimed(success);
            if (success)
            {
                Debugger.Log("[Gifts] Claimed: " + View.GiftData.GiftId);
            }
        }
    }
}
