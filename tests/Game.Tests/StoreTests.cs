// The store and offers (jobs 11, 12, 13, 25): the premium store and its special offer, the out-of-spins funnel
// and out-of-cash offer, power-ups and promotions, each played from the start as the host plays them; then the
// rules they rest on.
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects;
using Billing;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.Events;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class StoreTests
	{
		/// <summary>
		/// Step taps a named object and then waits up to 8 seconds by default for a log line
		/// containing the expected text; on a timeout the message names both the button and the
		/// missing text.
		/// </summary>
		static void Step(GameRun game, string name, string expected, float seconds = 8f)
		{
			game.Tap(name);
			Assert.True(game.WaitFor(expected, seconds), "after " + name + ": no \"" + expected + "\"");
		}

		/// <summary>
		/// Count counts the log lines that contain the text, not how many times it occurs.
		/// </summary>
		static int Count(GameRun game, string text)
		{
			return game.Log.Count(line => line.Contains(text));
		}

		[Fact]
		public void PremiumStoreShowsTheServersPacksAndEveryBuyEndsUnpaid()
		{
			using (var game = new GameRun().Start())
			{
				Step(game, "TopBarStoreButton", "Store pack 3: 6,000,000 Cash for 0.99 USD (best value)");
				Assert.True(game.Logged("Store pack 2: 300 Spins for 0.99 USD (best seller)"));
				// A buy that is never paid ends at the store as cancelled, with the result marked
				// invalid and an amount of 0.
				Step(game, "spins_pack_2", "Received in app purchase, is valid: False, amount: 0, type: Spins, result: cancelled");
				Assert.True(game.Logged("Store: purchase of spins_pack_2 cancelled"));

				// Paid at the store: the server checks the receipt and never credits it.
				BillingService.SetPaidForTest("spins_pack_1");
				// Even with the payment marked as made, the server rejects the receipt, so the
				// player keeps the 50 spins a new player starts with.
				Step(game, "spins_pack_1", "Store: server validation of spins_pack_1: PurchaseCancelled");
				Assert.Equal(50, JellyServiceLocator.CkmClient.LatestPlayerImage.Spins);
			}
		}

		[Fact]
		public void SpecialOfferLoadsItsImageAndItsBuyEndsUnpaid()
		{
			var run = new GameRun();
			// The promotion is set before Start, so it is already there when the game logs in and
			// downloads the offer's image.
			run.Server.Game.Promotion = "special_offer";
			using (var game = run.Start())
			{
				Assert.True(game.WaitFor("images/special_offer.png loaded from remote source", 5f));
				Step(game, "TopBarStoreButton", "Store_Open {StoreOpenTrigger=TopBar,SpecialOfferID=bundle_1");
				Step(game, "SpecialOfferBuyButton", "IAP invalid response from server: cancelled");
				Assert.True(game.Logged("Store: purchase of bundle_1 cancelled"));
			}
		}

		[Fact]
		public void OutOfSpinsWalksTheFunnelsPopupsInOrder()
		{
			var run = new GameRun();
			// With 0 spins, tapping the wheel starts the out-of-spins funnel instead of a spin.
			run.Server.Game.NewPlayerMade = p => p.Spins = 0;
			using (var game = run.Start())
			{
				Step(game, "WheelButton", "Popup_Opened {PopupType=OutOfSpins,InAppItemId=spins_pack_1");
				Step(game, "OutOfSpinsBuyButton", "Store: purchase of spins_pack_1 cancelled");
				// The expected text is spelled "WactchVideo" because it must match the log line
				// exactly.
				Step(game, "OutOfSpinsCloseButton", "Popup opened: WactchVideo");
				Step(game, "WatchVideoCloseButton", "Popup_Opened {PopupType=ConnectToFacebook,PopupTrigger=OutOfSpins}");
				// The result is discarded; the call only lets the engine run for up to 1.5 seconds
				// before the close button is tapped.
				game.WaitFor("\u0001", 1.5f);
				Step(game, "FacebookConnectCloseButton", "Popup_Closed {PopupActionTaken=Empty,PopupType=ConnectToFacebook");
				// The funnel's end frees the input it held (and the back key it turned off).
				Assert.True(EngineHost.RunUntil(() => JellyServiceLocator.AndroidInput.IsExitPopupEnbaled, 5f));
			}
		}

		[Fact]
		public void OutOfCashOffersTheSmallestPackCoveringTheShortfall()
		{
			var run = new GameRun();
			// With 0 cash, any purchase in the shop is short, so it leads to the out-of-cash
			// popup.
			run.Server.Game.NewPlayerMade = p => p.Cash = 0;
			using (var game = run.Start())
			{
				// Building with no cash: the shop offers the smallest cash pack that covers the shortfall.
				game.Tap("SideMenuButton");
				game.WaitFor("\u0001", 2f);
				Step(game, "ShopButton", "View transition from: Wheel to: MyIslandView");
				game.WaitFor("\u0001", 3f);
				Step(game, "ShopShips1", "Opening message popup of type: OutOfCash");
				Step(game, "OutOfCashBuyButton", "Received in app purchase, is valid: False, amount: 0, type: Cash, result: cancelled");
				// cash_pack_1 is the pack the game picked as the smallest one covering the
				// shortfall.
				Assert.True(game.Logged("Buying item cash_pack_1 of type Cash"));
			}
		}

		[Fact]
		public void PowerupStoreListsTheServersPowerupsAndAnActiveSpinCapRaisesTheSpinBar()
		{
			using (var game = new GameRun().Start())
			{
				Step(game, "PowerupsButton", "Power-up store item: Spin regeneration - More spins each tick (0.99)");
				Assert.True(game.Logged("Power-up store item: Cash multiplier - Double cash from the wheel (0.99)"));

				// Paid at the store, the server still refuses it: the buy fails and nothing runs.
				BillingService.SetPaidForTest("powerup_spin_cap");
				Step(game, "BuyPowerupButton.SpinCap", "purchase of Powerup <SpinCap> failed");
				Assert.True(game.Logged("Store: server validation of powerup_spin_cap: PurchaseCancelled"));
				// The power-up is read back from the manager to prove that the refused purchase
				// left it inactive.
				var spinCap = (TimedPowerup)JellyServiceLocator.PowerupManager.GetPowerUp(PowerupType.SpinCap);
				Assert.False(spinCap.IsActive);

				// A validated purchase, from where the game takes it: the bottle reaches the wheel, then the effect ends.
				Object.FindObjectOfType<PowerupFxManager>().PlayPowerupStartedFx(PowerupType.SpinCap, false);
				JellyServiceLocator.GameplayContext.GetInstance<IPowerupsEventBus>().ReportPowerupSucccessfullyPurchased(PowerupType.SpinCap);
				// The spin count stays at 50 while the bar's capacity goes from 50 to 100.
				Assert.True(game.Logged("Spin bar: 50/100 spins"));
				Assert.True(game.Logged("Power-up Spin cap active: spin bar holds 100 spins for 86400s"));
				Assert.True(game.WaitFor("Power-ups button: SpinCap", 5f));
				game.WaitFor("\u0001", 2.5f);
				// The effect lasts 86400 seconds; with at least 2.5 seconds already gone, the time
				// left must fall between 86390 and 86399, which allows up to ten seconds of delay.
				Assert.InRange(spinCap.RemainingSeconds, 86390, 86399);
			}
		}

		[Fact]
		public void TheClaimBarsPowerupButtonOffersFasterMinersAndItsBuyEndsUnpaid()
		{
			// Island 1 finished with one worker: the islands map shows its claim bar.
			using (var game = GameRun.Player(p =>
			{
				// Island level 2 with island 1 listed as completed at upgrade level 1 is the state
				// that makes the islands map show a claim bar.
				p.Island.Level = 2;
				p.Completed.Add(new GameServer.CompletedIsland { IslandIndex = 1, UpgradeLevel = 1 });
			}, out _))
			{
				game.Tap("SideMenuButton");
				game.WaitFor("\u0001", 2f);
				Step(game, "MyIslandsButton", "My islands: ");
				game.WaitFor("\u0001", 2f);
				Step(game, "BuyFasterMinersButton", "Popup opened: BuyFasterMiners");
				Assert.True(game.WaitFor("Faster miners offer: Faster completed island miners", 3f));
				Step(game, "BuyFasterMinersBuyButton", "purchase of Powerup <MinersSpeed> failed");
				Assert.True(game.Logged("Store: purchase of powerup_miners_speed cancelled"));
			}
		}

		[Fact]
		public void PromotionPopupOpensFromItsNavButtonAndItsButtonOpensTheSpinStore()
		{
			var run = new GameRun();
			run.Server.Game.Promotion = "spin_store";
			using (var game = run.Start())
			{
				Assert.True(game.WaitFor("Started downloading promo icon", 5f));
				// The result is discarded; the wait only gives the nav button time to appear after
				// the icon download starts.
				game.WaitFor("\u0001", 1f);
				Step(game, "PromoNavButton", "Promo popup shown");
				Assert.True(game.Logged("Promotional popup show requested with type 'SpinStore'"));
				Step(game, "PromoActionButton", "Store_Open {StoreOpenTrigger=PromoPopup");
				Assert.True(game.WaitFor("Store pack 1: 50 Spins for 0.99 USD", 5f));
				Assert.True(game.Logged("Popup closed: Promo"));
			}
		}

		[Fact]
		public void PromotionDataIsCheckedBeforeAnyDownload()
		{
			// Both null data and an empty object count as empty promotion data.
			Assert.True(PromoValidationData.FromPromoData(null, false).PromoDataEmpty);
			Assert.True(PromoValidationData.FromPromoData(new PromotionalPopupData(), false).PromoDataEmpty);
			var inApp = new PromotionalPopupData { PromotionId = "p", ContentImageURL = "c", PromotionalPopupType = PromotionalPopupType.InAppPurchase, UseDynamicIAPButton = true };
			// An in-app purchase promotion that uses the dynamic purchase button is invalid until
			// ExtraData names the item, which then becomes PremiumItemId.
			Assert.False(PromoValidationData.FromPromoData(inApp, false).IsValid);
			inApp.ExtraData = "spins_pack_2";
			var valid = PromoValidationData.FromPromoData(inApp, false);
			Assert.True(valid.IsValid);
			Assert.Equal("spins_pack_2", valid.PremiumItemId);
			var store = new PromotionalPopupData { PromotionId = "p", ContentImageURL = "c", PromotionalPopupType = PromotionalPopupType.SpinStore };
			// The spin store and redirect promotions, filled in as shown here, are rejected as
			// well.
			Assert.False(PromoValidationData.FromPromoData(store, false).IsValid);
			var redirect = new PromotionalPopupData { PromotionId = "p", ContentImageURL = "c", ActionButtonImageURL = "b", PromotionalPopupType = PromotionalPopupType.Redirect };
			Assert.False(PromoValidationData.FromPromoData(redirect, false).IsValid);
		}
	}
}
