/*
 * Coordinates the premium store screen: its special-offer bundle area, status bar, shop timer and
 * closing. On register it subscribes to the special-offer purchase button, the bus's
 * PremiumItemClicked, GUIManager's successful-purchase event and the chest animation end, and sets
 * the shop timer from the login response. Each enable refreshes the status bar counts,
 * re-evaluates the bundle display and hooks the top bar's ribbon button. Clicking a premium item
 * starts a shop purchase. A successful purchase or a ribbon click closes the store behind a
 * temporary input lock. When the special-offer chest animation ends, the claimed bundle amounts
 * animate on the status bar, and after a delay the sequence end is reported.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using UnityEngine;
using strange.extensions.mediation.impl;
using PirateKings.Game.Events;
using PirateKings.Framework.Services;
using PirateKings.Input;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;

namespace PirateKings.Assets.Scripts.Framework.Mediators.PremiumStore
{
	public class PremiumStoreMediator : Mediator
	{
		/// <summary>
		/// Seconds between starting the claimed-amount animations and resetting the status bar
		/// layer order and reporting the sequence end.
		/// </summary>
		private const float UPDATE_STATUS_BAR_ANIMATION_DELAY = 1.5f;
		[Inject]
		public ITopWoodBar TopWoodBar { get; set; }

		[Inject]
		public PremiumStoreView View { get; set; }

		[Inject]
		public ILegacyInputManager InputManager { get; set; }

		[Inject]
		public ICoroutineService CoroutineService { get; set; }

		[Inject]
		public IPirateKingsGameplayEventBus GameplayEventBus { get; set; }

		[Inject]
		public IPirateKingsAnimationsEventBus AnimationEvents { get; set; }

		[Inject]
		public PurchaseSpecialOfferBundleSignal PurcahseSpecialOfferSignal { get; set; }

		[Inject]
		public ISpecialOfferBundleDataManager SpecialOfferBundleManager { get; set; }

		[Inject]
		public SlotMachine SlotMachine { get; set; }

		[Inject]
		public CKMClient CkmClient { get; set; }

		/// <summary>
		/// Held only from Close until CloseView's hide animation finishes.
		/// </summary>
		InputLockObject _inputLock;

		public override void OnRegister()
		{
			base.OnRegister();
			SubscribeToViewEvents();
			GameplayEventBus.PremiumItemClicked += OnPremiumItemClicked;
			// GUIManager is reached through its singleton; OnRemove null-checks it before
			// unsubscribing.
			JellySingletonHolder<GUIManager, GUIManager>.Instance.OnSuccessfulIAP += OnSuccessfulIAP;
            AnimationEvents.SpecialOfferChestAnimationEnd -= OnSpecialOfferChestAnimationEnd;
            AnimationEvents.SpecialOfferChestAnimationEnd += OnSpecialOfferChestAnimationEnd;

            SetShopTimer();
        }

        void OnSuccessfulIAP(InAppPurchaseResponse response)
        {
            Close();
        }

		void SetShopTimer()
		{
			// Timer visibility and the remaining sale seconds both come from the cached login
			// response.
			if (LoginResponseContainer.LoginResponse.IsPremiumStoreTimerVisible)
			{
				TopWoodBar.ShopTimer.Initialize(LoginResponseContainer.LoginResponse.RemainingSaleSecondsV34, false);
				TopWoodBar.ShopTimer.Show();
			}
			else
			{
				TopWoodBar.ShopTimer.Hide();
			}
		}

        public override void OnRemove()
		{
			base.OnRemove();
			UnsubscribeFromViewEvents();
			GameplayEventBus.PremiumItemClicked -= OnPremiumItemClicked;
            AnimationEvents.SpecialOfferChestAnimationEnd -= OnSpecialOfferChestAnimationEnd;

            // The singleton may be gone when the mediator is removed, so the unsubscribe is
            // guarded.
            if (JellySingletonHolder<GUIManager, GUIManager>.Instance != null)
                JellySingletonHolder<GUIManager, GUIManager>.Instance.OnSuccessfulIAP -= OnSuccessfulIAP;
        }

        private void OnSpecialOfferChestAnimationEnd()
        {
            // The claim animations start at once; the 1.5 second delay below defers only the layer
            // reset and the end report.
            UpdateStatusBar();

            CoroutineService.WaitFor(() =>
            {
                View.PlayerStatusBar.ResetAnimatedTextLayerOrder();

                // A one-time offer is hidden, rebuilt and shown again before the end is reported,
                // so the bundle area reflects the offer's state after the purchase; other offers
                // report at once.
                if (SpecialOfferBundleManager.IsOneTimeOffer)
                    CoroutineService.StartCoroutine(ReopenAfterOneTimeOfferBought(AnimationEvents.ReportSpecialOfferAnimationSequenceEnd));
                else
                    AnimationEvents.ReportSpecialOfferAnimationSequenceEnd();
            }, UPDATE_STATUS_BAR_ANIMATION_DELAY);
        }

        private void UpdateStatusBar()
        {
            var bundleItems = SpecialOfferBundleManager.BundleItems;

            foreach (var item in bundleItems)
            {
                // Only cash, spins, shield and slot-machine coin items animate; any other resource
                // type is skipped.
                switch (item.Valuable)
                {
                    case PirateKings.Framework.DataTypes.Store.PlayerResourceType.Cash:
                        View.PlayerStatusBar.PlayCashClaimed(item.Amount);
                        break;

                    case PirateKings.Framework.DataTypes.Store.PlayerResourceType.Spins:
                        View.PlayerStatusBar.PlaySpinsClaimed(item.Amount);
                        break;

                    case PirateKings.Framework.DataTypes.Store.PlayerResourceType.Shield:
                        View.PlayerStatusBar.ShowShieldClaimed(item.Amount, null);
                        break;
                    case PirateKings.Framework.DataTypes.Store.PlayerResourceType.SlotMachineCoin:
                        View.PlayerStatusBar.PlayDailyCoinClaimed(item.Amount);
                        break;
                }
            }
        }

        private void SubscribeToViewEvents()
		{
			View.SpecialOfferPurchaseButtonClick -= OnPurhaseSpecialOfferButtonClick;
			View.SpecialOfferPurchaseButtonClick += OnPurhaseSpecialOfferButtonClick;
		}

		private void UnsubscribeFromViewEvents()
		{
			View.SpecialOfferPurchaseButtonClick -= OnPurhaseSpecialOfferButtonClick;
		}

		public override void OnEnabled()
		{
			base.OnEnabled();
			TopWoodBar.RibbonButtonClicked += OnWoodBarRibbonClicked;
            // Counts are read again on each enable, so the bar reflects changes made while the
            // store was hidden.
            UpdateStatusBarInfo();
			ProcceedSpecialOfferData();
		}

		void ProcceedSpecialOfferData()
		{
			ISpecialOfferBundleDataManager bundleManager = JellyServiceLocator.SpecialOfferBundleBundleDataManager;

			// Outcomes: no offer or invalid data gives no bundle; a bought one-time offer gives no
			// bundle; a banner without a loaded image gives no bundle; a purchasable offer whose
			// PackageId the shop lacks gives no bundle; anything else gives bundle mode with
			// either the image or the fallback layout.
			var showSpecialOffer = bundleManager.HasSpecialOffer && bundleManager.IsBundleDataValid;

			// A bought one-time offer hides the bundle even when its data is valid.
			var showOneTimeOfferBought = showSpecialOffer && bundleManager.IsOneTimeOffer && bundleManager.IsOneTimeOfferBought;

			if (showOneTimeOfferBought)
			{
				Debugger.Log("Special Offer: Wont'f be shown, was already purchased in this session", Debugger.LogLevelType.Log);
				View.SetNoBundleMode();
			}
			else
			{
				if (showSpecialOffer)
				{
					// A banner with no loaded image has no fallback, so the bundle area is
					// dropped.
					if (bundleManager.IsBanner && !bundleManager.IsImageLoaded)
					{
						Debugger.Log("Special Offer: IsBanner==true, image wasn't loaded", Debugger.LogLevelType.Log);
						View.SetNoBundleMode();
						return;
					}

					View.SetWithBundleMode();
					// Without a loaded image, the fallback layout is built from the bundle items
					// and the one-time flag.
					if (bundleManager.IsImageLoaded)
					{
						View.DisableFallbackLayouts();
						View.SetBundleImage(bundleManager.ImageSprite);
					}
					else
					{
						View.EnableFallbackLayouts();
						View.SetBundleFallbackImage();
						View.ConfigureFallbackLayout(bundleManager.IsOneTimeOffer, bundleManager.BundleItems);
					}

					// Non-banner offers are purchasable and need a matching shop item for price
					// and currency; banners show only the image and turn the banner button off.
					if (!bundleManager.IsBanner)
					{
						// When the package is unknown to the shop, no-bundle mode overrides the
						// bundle mode and image that were set above.
						if (!JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.ContainsKey(bundleManager.PackageId))
						{
							Debugger.Log("Special Offer: Has no such premium item", Debugger.LogLevelType.Log);
							View.SetNoBundleMode();
							return;
						}

						// Custom colors apply only when both are present; if either is missing the
						// defaults are used. The third color passed is fixed to black.
						var hasPurchaseButtonColors = bundleManager.LightestButtonColor.HasValue && bundleManager.DarkestButtonColor.HasValue;
						if (hasPurchaseButtonColors)
						{
							View.ConfigurePurchaseButtonColors(bundleManager.LightestButtonColor.Value, bundleManager.DarkestButtonColor.Value, Color.black);
						} else
						{
							View.ConfigurePurchaseButtonDefaultColors();
						}

						var item = JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems[bundleManager.PackageId];
						string currency = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetCurrencyCode(item.ID);
						string formattedPrice = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(item.ID);
						View.SetPurchaseButtonData(formattedPrice, currency);

						// Time-limited offers get a countdown seeded from
						// CalculateRemainingTimeSeconds.
						if (bundleManager.IsTimeLimited)
						{
							View.SetTimerMode(bundleManager.CalculateRemainingTimeSeconds());
						} else
						{
							View.SetNoTimerMode();
						}

						View.TurnOnBannerButton();
					} else
					{
						View.TurnOffBannerButton();
						View.ConfigureBannerOnly();
					}
				}
				else
				{
					Debugger.Log("Special Offer: Won't show: HasSpecialOffer=" + bundleManager.HasSpecialOffer +
						", IsValid: " + bundleManager.IsBundleDataValid, Debugger.LogLevelType.Log);
					View.SetNoBundleMode();
				}
			}
		}

		public override void OnDisabled()
		{
			base.OnDisabled();
			TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
		}

		void OnWoodBarRibbonClicked()
		{
			Close();
		}

		void Close()
		{
			View.PlayerStatusBar.ResetAnimatedTextLayerOrder();
			// InputMode.None blocks all input while the store animates out; CloseView releases the
			// lock after the hide finishes.
			_inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "Premium Store", "Premium Store Closing", false));

			CoroutineService.StartCoroutine(CloseView());
			// The store close is logged at once, not after the hide completes.
			AnalyticsManager.LogStoreClose();
        }

        private void UpdateStatusBarInfo()
        {
            // The coin count comes from the slot machine, and the other three counts come from the
            // latest player image.
            int coinsCount = SlotMachine.CoinCount;
            int cashCount = CkmClient.LatestPlayerImage.Cash;
            int spinsCount = CkmClient.LatestPlayerImage.Spins;
			int shieldsCount = CkmClient.LatestPlayerImage.Shields;

			View.InitializeStatusBar(cashCount, spinsCount, coinsCount, shieldsCount);
        }

		IEnumerator ReopenAfterOneTimeOfferBought(System.Action callback)
		{
			// Each yield waits for its nested coroutine, so hide, rebuild and show run in order,
			// and the callback fires only after Show completes.
			yield return CoroutineService.StartCoroutine(View.Hide());

			ProcceedSpecialOfferData();

			yield return CoroutineService.StartCoroutine(View.Show());

			callback.SafeInvoke();
		}

		IEnumerator CloseView()
		{
			// The top bar close is started without waiting and runs alongside the view hide; only
			// the view hide gates the unlock.
			CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
			yield return CoroutineService.StartCoroutine(View.Hide());
			InputManager.UnlockInput(_inputLock);
		}

		void OnPurhaseSpecialOfferButtonClick()
		{
			PurcahseSpecialOfferSignal.Dispatch();
		}

		void OnPremiumItemClicked(PremiumItem item)
		{
			// Every clicked item is bought with the Store trigger and with
			// GUIManager.OnPurchaseResponse as the callback.
			JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(item.ID, item.Type, PirateKings.InAppPurchase.PurchaseTriggerType.Store, string.Empty, JellySingletonHolder<GUIManager, GUIManager>.Instance.OnPurchaseResponse, true, string.Empty);
		}
	}
}
