/*
 * Passes gifting outcomes and screen changes to listeners. Each Report method raises the event of
 * the same name and passes its arguments unchanged. No other state is kept, and no call order is
 * enforced.
 */
using System;
using MideRel.Extensions;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Game.Events
{
    public class GiftingEventBus : IGiftingEventBus
    {
        public event Action<GiftData, bool> GiftClaimed;

        public event Action AttempToClaimForthShield;

        public event Action GiftsSentAndShouldGoToClaimScreen;

        public event Action GiftsScreenClosed;

        /// <summary>
        /// The success flag travels with the gift, so one GiftClaimed handler sees both outcomes.
        /// </summary>
        public void ReportGiftClaimed(GiftData gift, bool success)
        {
            GiftClaimed.SafeInvoke(gift, success);
        }

        public void ReportAttempToClaimForthShield()
        {
            AttempToClaimForthShield.SafeInvoke();
        }

        public void ReportGiftsSentAndShouldGoToClaimScreen()
        {
            GiftsSentAndShouldGoToClaimScreen.SafeInvoke();
        }

        public void ReportGiftsScreenClosed()
        {
            GiftsScreenClosed.SafeInvoke();
        }
    }
}
