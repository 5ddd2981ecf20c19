/*
 * Holds the state of the current special offer bundle and prepares what other code needs from it.
 * SetupSpecialOffer validates the package and copies its colours, ID and items. It also builds an
 * analytics JSON string, schedules a reminder push for time-limited offers and starts loading the
 * offer image through CoroutineService. SetupNoSpecialOffer clears the offer, and
 * MarkOneTimeOfferBought clears the reminder flag after a purchase. _isDuringAssetsLoading ties
 * the image callback to the load that is still current.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using PirateKings.Facebook.Responses.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.DataTypes.Store;

using MideRel;

using UnityEngine;

using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Managers
{
    public class SpecialOfferBundleDataManager : ISpecialOfferBundleDataManager
    {
        private const float SPECIAL_OFFER_IMAGE_DOWNLOAD_TIMEOUT = 15f;
        /// <summary>
        /// Default reminder lead time, used when the package's SendPushSecondsBeforeEnds is zero.
        /// </summary>
        private const double SEND_PUSH_BEFORE_SPECIAL_OFFER_END_DELAY_SECONDS = 1800;
        private const string SPECIAL_OFFER_GOING_TO_END_MESSAGE = "Your Special-Offer is about to run out, don’t miss your chance!";

        public bool IsBanner
        {
            get { return _data.IsBanner; }
        }

        public List<BundleItem> BundleItems { get; private set; }

        public bool IsOneTimeOffer
        {
            get
            {
                // Returns false until a valid package has been set up, so callers can ask before
                // SetupSpecialOffer.
                if (_data == null || !_data.IsValid) return false;
                return _data.IsOneTimeOffer;
            }
        }

        public bool HasSpecialOffer { get; private set; }

        public bool IsImageLoaded
        {
            get { return ImageSprite != null; }
        }

        public Sprite ImageSprite { get; private set; }

        [Inject]
        public IClientSideNotifications ClientSideNotifications { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        private readonly Vector2 _defaultPivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Package from the last successful SetupSpecialOffer; it is null until then, and invalid
        /// packages never replace it.
        /// </summary>
        private SpecialOfferPremiumPackage _data;

        private Coroutine _assetLoadingCoroutine;
        /// <summary>
        /// True while a download started by LoadBundleAssets is in flight; CancelAssetLoading
        /// clears it so that download's callback discards its texture.
        /// </summary>
        private bool _isDuringAssetsLoading;

        /// <summary>
        /// Marks that no offer is available; _data and the colour and ID properties keep their last
        /// values, so code should check HasSpecialOffer first.
        /// </summary>
        public void SetupNoSpecialOffer()
        {
            HasSpecialOffer = false;
            ImageSprite = null;
            IsOneTimeOfferBought = false;
        }

        public void MarkOneTimeOfferBought()
        {
            IsOneTimeOfferBought = true;
            ShouldSendRemainder = false;
            ClientSideNotifications.RecalculateLocalNotifications();
        }

        public void SetupSpecialOffer(SpecialOfferPremiumPackage data)
        {
            // Null or invalid data only sets IsBundleDataValid to false; any earlier offer in
            // _data, HasSpecialOffer and ImageSprite is left as it was.
            if (data == null)
            {
                Debugger.Log("Can't initialize special offer data. Data is invalid (null)");
                IsBundleDataValid = false;
                return;
            }
            else if (!data.IsValid)
            {
                Debugger.Log("Can't initialize special offer data. Data is invalid", Debugger.LogLevelType.Error);
                LogSpecialOfferData(data);
                IsBundleDataValid = false;
                return;
            }

            // A new valid package resets the bought flag, so it starts as not bought.
            IsOneTimeOfferBought = false;

            _data = data;
            HasSpecialOffer = true;
            IsBundleDataValid = true;

            BundleAnalyticsJson = CreateAnalyticsJson(data.BundleItems);
            LightestButtonColor = _data.ButtonColorA.ToRgbColor();
            DarkestButtonColor = _data.ButtonColorB.ToRgbColor();
            BottonTextStrokeColor = _data.StrokeColor.ToRgbColor();
            PackageId = _data.PremiumItemID;
            BundleItems = _data.BundleItems;

            if (_data.IsTimeLimited)
            {
                // The end time is anchored to the local clock at setup: RemainingTime 3600 gives
                // now plus one hour. CalculateRemainingTimeSeconds measures against the same
                // clock.
                SpecialOfferEndTime = DateTime.Now.AddSeconds(_data.RemainingTime);
                RegisterEndingPushNotification();
            }
            
            // A download still running for an earlier package is stopped and its sprite cleared
            // first, so its callback cannot set the old image for the new offer.
            if (_isDuringAssetsLoading) CancelAssetLoading();

            _assetLoadingCoroutine = LoadBundleAssets();
        }

        private void RegisterEndingPushNotification()
        {
            bool hasValidEndingPushDelay = !_data.SendPushSecondsBeforeEnds.Equals(0) || 
                _data.SendPushSecondsBeforeEnds > 0;

            double timeBeforeEndToSendPush = hasValidEndingPushDelay ? _data.SendPushSecondsBeforeEnds :
                SEND_PUSH_BEFORE_SPECIAL_OFFER_END_DELAY_SECONDS;

            // The reminder fires the lead time before the end. RemainingTime 7200 with a lead of 0
            // uses 1800, giving 5400 s. RemainingTime 1000 gives Max(0, -800) = 0, and no reminder
            // is scheduled.
            double actualDelaySeconds = Math.Max(0, _data.RemainingTime - timeBeforeEndToSendPush);

            if (actualDelaySeconds.Equals(0)) return;

            // A missing message in the package falls back to the built-in text.
            RemainderPushMessage = _data.EndingPushMessage ?? SPECIAL_OFFER_GOING_TO_END_MESSAGE;
            SendRemainderPushAt = DateTime.Now.AddSeconds(actualDelaySeconds);

            ShouldSendRemainder = true;
        }

        /// <summary>
        /// Builds a flat JSON object mapping each item's Valuable to its Amount: items (A, 500) and
        /// (B, 10) give {"A":500,"B":10}. A comma follows every item but the last, and null or
        /// empty input gives an empty string rather than {}.
        /// </summary>
        private string CreateAnalyticsJson(IList<BundleItem> bundleItems)
        {
            if (bundleItems == null || bundleItems.Count <= 0) 
            { 
                return string.Empty; 
            }

            StringBuilder builder = new StringBuilder();

            builder.Append("{");

            for (int i = 0; i < bundleItems.Count; i++)
            {
                BundleItem currentBundleItem = bundleItems[i];
                bool isNotLast = i != bundleItems.Count - 1;

                string bundleItemJsonString = string.Format("\"{0}\":{1}{2}", currentBundleItem.Valuable, currentBundleItem.Amount, isNotLast ? "," : string.Empty);

                builder.Append(bundleItemJsonString);
            }

            builder.Append("}");

            return builder.ToString();
        }

        /// <summary>
        /// Stops the coroutine and clears the flag and the sprite, so a late callback from this
        /// load is ignored.
        /// </summary>
        private void CancelAssetLoading()
        {
            CoroutineService.StopCoroutine(_assetLoadingCoroutine);
            _isDuringAssetsLoading = false;
            ImageSprite = null;
        }

        /// <summary>
        /// Flags the load as running, then starts the cached texture fetch with a 15 second
        /// timeout; the returned Coroutine is kept so CancelAssetLoading can stop it.
        /// </summary>
        public Coroutine LoadBundleAssets()
        {
            _isDuringAssetsLoading = true;
            return CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_data.ImageURL, 
                (texture, success) =>
                {
                    // A cleared flag means this load was cancelled, so its result is dropped after
                    // logging.
                    if (!_isDuringAssetsLoading) 
                    {
                        Debugger.Log("Can't load special offer image from: " + _data.ImageURL,
                            Debugger.LogLevelType.Error);
                        return;
                    };

                    if (success)
                    {
                        // The sprite covers the whole texture with a centred pivot; on failure
                        // ImageSprite stays null and IsImageLoaded remains false.
                        Rect defaultRect = new Rect(0, 0, texture.width, texture.height);
                        ImageSprite = Sprite.Create(texture, defaultRect, _defaultPivot);
                    }

                    // Cleared on success and failure alike, so a later SetupSpecialOffer does not
                    // try to cancel a finished load.
                    _isDuringAssetsLoading = false;
                    
                }, SPECIAL_OFFER_IMAGE_DOWNLOAD_TIMEOUT));
        }

        /// <summary>
        /// Returns whole seconds left until SpecialOfferEndTime, truncated and floored at 0: 90.7 s
        /// left gives 90, and a past end time gives 0.
        /// </summary>
        public int CalculateRemainingTimeSeconds()
        {
            int calculatedRemainingTime = (int)(SpecialOfferEndTime - DateTime.Now).TotalSeconds;

            return Math.Max(0, calculatedRemainingTime);
        }

        private void LogSpecialOfferData(SpecialOfferPremiumPackage data)
        {
            Debugger.Log("Received Specail Offer data: " + data);
        }

        public bool IsBundleDataValid
        {
            get;
            private set;
        }

        public Color? LightestButtonColor
        {
            get;
            private set;
        }

        public Color? DarkestButtonColor
        {
            get;
            private set;
        }

        public Color? BottonTextStrokeColor
        {
            get;
            private set;
        }

        public DateTime SpecialOfferEndTime
        {
            get;
            private set;
        }

        public bool IsTimeLimited
        {
            get
            {
                if (_data == null || !_data.IsValid) return false;
                return _data.IsTimeLimited;
            }
        }

        public string PackageId
        {
            get; 
            private set;
        }

        public bool IsOneTimeOfferBought
        {
            get;
            private set;
        }

        public string BundleAnalyticsJson
        {
            get;
            private set;
        }

        public DateTime SendRemainderPushAt
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by RegisterEndingPushNotification when a reminder time was computed, and cleared by
        /// MarkOneTimeOfferBought; SendRemainderPushAt and RemainderPushMessage go with it.
        /// </summary>
        public bool ShouldSendRemainder
        {
            get;
            private set;
        }

        public string RemainderPushMessage
        {
            get;
            private set;
        }
    }
}
