// Watching a video for a reward (job 16) and the analytics senders login turns on (job 31).
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class VideoTests
	{
		// The wheel screen's free chest button: the video plays, the server's prize is applied, one video fewer of the limit is left.
		[Fact]
		public void FreeChestVideoGivesTheServersPrize()
		{
			var game = new GameRun();
			using (game)
			{
				game.Server.Game.Data.Variables["rewarded_videos_limit"] = 2;
				game.Start();
				game.Tap("NavFreeChestVideoButtonView");
				Assert.True(game.WaitFor("Popup opened: IncentiveChestPopup", 15f));
				Assert.True(game.Logged("prizeType: Cash, prize amount: 50000, updated amount 100000"));
				Assert.True(game.Logged("remainingVideoBonuses=1"));
				EngineHost.RunFor(6f);
				game.Tap("ClaimButton");
				Assert.True(game.WaitFor("Popup closed: IncentiveChestPopup", 10f));
			}
		}

		// A video's shield is added at once: the won-shield animation plays and no fourth-shield offer opens.
		[Fact]
		public void ShieldVideoPrizePlaysTheShieldWithoutTheFourthShieldOffer()
		{
			var game = new GameRun();
			using (game)
			{
				game.Server.Game.NewPlayerMade = p => p.VideosWatched = 2;
				game.Start();
				game.Tap("NavFreeChestVideoButtonView");
				Assert.True(game.WaitFor("Popup opened: IncentiveChestPopup", 15f));
				Assert.True(game.Logged("prizeType: Shields, prize amount: 1"));
				EngineHost.RunFor(6f);
				game.Tap("ClaimButton");
				Assert.True(game.WaitFor("Popup closed: IncentiveChestPopup", 10f));
				EngineHost.RunFor(2f);
				Assert.False(game.Logged("Coroutine couldn't be started"));
				Assert.False(game.Logged("[Shield] Your shields are full"));
			}
		}

		// The spin bottle (shown when the wooden chest is off, after 25 spins, at no more than the offer's spins).
		[Fact]
		public void SpinBottleVideoGivesTheOffersSpins()
		{
			var game = new GameRun();
			using (game)
			{
				game.Server.Game.Data.Variables["is_wooden_chest_enabled_v277"] = false;
				game.Server.Game.NewPlayerMade = p => { p.TotalSpins = 25; p.Spins = 5; };
				game.Start();
				Assert.True(EngineHost.RunUntil(() => EngineHost.FindByName("FloatingSpinBottle").activeSelf, 5f));
				EngineHost.RunFor(3f);
				game.Tap("FloatingSpinBottle");
				EngineHost.RunFor(2f);
				game.Tap("SpinPromotionConfirmButton");
				Assert.True(game.WaitFor("Popup opened: IncentiveChestPopup", 15f));
				Assert.True(game.Logged("prizeType: Spins, prize amount: 10, updated amount 15"));
			}
		}

		// The raid's video offer: watched, the server names an island without the Cash King, it sinks and a hint is used.
		[Fact]
		public void RaidVideoHintSinksAnIslandWithoutTheCashKing()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				CoreLoopTests.Cheat(game, 6);
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("Raid video hint offered: RvStealPopup", 20f));
				var hints = player.StealHints;
				var king = "StealIsland" + (player.Pending.TalviVoIndex + 1);
				game.Tap("RvStealVideoButton");
				Assert.True(game.WaitFor(" sinks", 10f));
				Assert.Single(game.Log, l => l.StartsWith("StealIsland StealIsland") && l.EndsWith(" sinks") && !l.Contains(king));
				Assert.Equal(hints - 1, player.StealHints);
				game.Tap(king.Replace("Island", "Button"));
				Assert.True(game.WaitFor("Found TalviVo?     True", 10f));
				// The Cash King's whole pot is taken, so the raid is not told as interrupted.
				Assert.True(game.WaitFor("Action popup: You stole $2,500,000", 15f));
			}
		}

		// Backoff answers are retried three times; the fourth try's answer is taken.
		[Fact]
		public void BackoffIsRetriedThreeTimes()
		{
			var game = new GameRun();
			using (game)
			{
				game.Server.Game.VideoBackoffs = 3;
				game.Start();
				game.Tap("NavFreeChestVideoButtonView");
				Assert.True(game.WaitFor("Popup opened: IncentiveChestPopup", 25f));
				Assert.Equal(3, game.Log.Count(l => l.StartsWith("VideoBonusClaimResponse backoff retry")));
				Assert.Equal(0, game.Server.Game.VideoBackoffs);
			}
		}

		// With no videos left the side menu's button plays nothing and says so once the menu closes; OK closes that popup.
		[Fact]
		public void NoVideosLeftPlaysNoVideo()
		{
			var game = new GameRun();
			using (game)
			{
				game.Server.Game.NewPlayerMade = p => p.VideoBonuses = 0;
				game.Start();
				game.Tap("SideMenuButton");
				EngineHost.RunFor(2f);
				game.Tap("MenuFreeChestVideoButtonView");
				Assert.True(game.WaitFor("Video didn't play, video available: True, under max cap: False", 5f));
				Assert.False(game.Logged("Incentive Manager playing video"));
				game.Tap("SideMenuButton");
				Assert.True(game.WaitFor("Popup opened: NoFreeChestVideo", 5f));
				game.Tap("NoFreeChestVideoOkButton");
				Assert.True(game.WaitFor("Popup closed: NoFreeChestVideo", 5f));
			}
		}

		// A slot-coins prize shows the slot machine's arrow (its scaler scales itself); the side menu then closes and the wheel spins.
		[Fact]
		public void SlotCoinsVideoPrizeLeavesTheMenuWorking()
		{
			var game = new GameRun();
			using (game)
			{
				game.Server.Game.NewPlayerMade = p => p.VideosWatched = 3;
				game.Start();
				game.Tap("SideMenuButton");
				EngineHost.RunFor(2f);
				game.Tap("MenuFreeChestVideoButtonView");
				Assert.True(game.WaitFor("Popup opened: IncentiveChestPopup", 15f));
				Assert.True(game.Logged("prizeType: Bonus_Coins, prize amount: 1"));
				EngineHost.RunFor(6f);
				game.Tap("ClaimButton");
				Assert.True(game.WaitFor("Popup closed: IncentiveChestPopup", 10f));
				game.Tap("SideMenuButton");
				EngineHost.RunFor(2f);
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("Spin Type: Regular", 10f));
				Assert.False(game.Logged("NullReferenceException"));
			}
		}

		// Login's dynamic parameters pick the senders (Mixpanel unless switched off; SQS for a tracking queue, from
		// data.json), once a process; the SQS sender's events go to the configured server, the queue in their body.
		[Fact]
		public void LoginDynamicParametersRegisterTheSenders()
		{
			using (var game = new GameRun().Start())
			{
				Assert.True(game.WaitFor("[SQS] Event General_New_Session", 5f));
				Assert.True(game.Logged("[Mixpanel stand-in] SendEvent General_New_Session"));
				Assert.True(EngineHost.RunUntil(() => game.Server.Game.Reports.Any(r => r.StartsWith("sqs/event") && r.Contains("General_New_Session") && r.Contains("analytics-queue")), 5f));
			}
		}
	}
}
