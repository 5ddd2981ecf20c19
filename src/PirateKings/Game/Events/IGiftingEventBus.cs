/*
 * Gifting event bus that pairs each event with a Report method. GiftClaimed carries the claimed
 * GiftData with a success flag, so one event covers both outcomes of a claim.
 */
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Game.Events
{
    using System;

    public interface IGiftingEventBus
    {
        event Action<GiftData, bool> GiftClaimed;

        event Action AttempToClaimForthShield;

        event Action GiftsSentAndShouldGoToClaimScreen;

        event Action GiftsScreenClosed;

        void ReportGiftClaimed(GiftData gift, bool success);

        void ReportAttempToClaimForthShield();

        void ReportGiftsSentAndShouldGoToClaimScreen();

        void ReportGiftsScreenClosed();

    }
}
