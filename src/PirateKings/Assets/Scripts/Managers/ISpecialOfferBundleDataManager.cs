/*
 * Describes the current special offer bundle to its users. It covers whether an offer exists and
 * is valid, its items and package ID, the loaded image and button colors, the time limit and
 * one-time purchase state, analytics JSON, and the reminder push's time, flag and text.
 * SetupSpecialOffer and SetupNoSpecialOffer are the two ways to set this state, and
 * MarkOneTimeOfferBought records a purchase.
 */
using System;
using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers
{
    /// <summary>
    /// The current special offer bundle: its items, timing, art and reminder push.
    /// </summary>
    public interface ISpecialOfferBundleDataManager
    {
        bool IsBanner { get; }

        List<BundleItem> BundleItems { get; }

        bool IsOneTimeOffer { get; }

        bool HasSpecialOffer { get; }

        bool IsImageLoaded { get; }

        Sprite ImageSprite { get; }

        bool IsBundleDataValid { get; }

        /// <summary>
        /// Nullable, so an implementation can report that no button color is set.
        /// </summary>
        Color? LightestButtonColor { get; }

        Color? DarkestButtonColor { get; }

        bool IsTimeLimited { get; }

        string PackageId { get; }

        bool IsOneTimeOfferBought { get; }

        string BundleAnalyticsJson { get; }

        DateTime SendRemainderPushAt { get; }

        bool ShouldSendRemainder { get; }

        string RemainderPushMessage { get; }

        void SetupNoSpecialOffer();

        void MarkOneTimeOfferBought();

        void SetupSpecialOffer(SpecialOfferPremiumPackage data);

        /// <summary>
        /// Returns whole seconds as an int.
        /// </summary>
        int CalculateRemainingTimeSeconds();
    }
}
