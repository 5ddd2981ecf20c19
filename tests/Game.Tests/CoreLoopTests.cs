// The core loop (jobs 2, 3, 4, 5, 10, 22) from the start: the wheel's button, the prize table's cheat slots, attack, raid, news and revenge.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class CoreLoopTests
	{
		// The dev build's prize table cheat: the next spins land on the slot.
		internal static void Cheat(GameRun game, int slot)
		{
			game.Tap("PaytableButton");
			EngineHost.RunFor(1f);
			game.Tap("PaytableCheat" + slot);
			Assert.True(game.WaitFor("Paytable cheat: next spin lands on slot " + slot, 2f));
			game.Tap("PaytableCloseButton");
			EngineHost.RunFor(1.5f);
		}

		// A spin that lands on an attack, up to the target's island and its buttons.
		private static void SpinToAttack(GameRun game)
		{
			var before = game.Log.Count;
			game.Tap("WheelButton");
			Assert.True(EngineHost.RunUntil(() => game.Log.Skip(before).Any(l => l.Contains("View transition from: Wheel to: Attack")), 15f));
			EngineHost.RunFor(4f);
		}

		// Back on the wheel, the side menu has come back: its statistics open.
		private static void OpenStatistics(GameRun game)
		{
			EngineHost.RunFor(2f);
			game.Tap("SideMenuButton");
			EngineHost.RunFor(2f);
			game.Tap("MyPiratesButton");
			EngineHost.RunFor(2f);
			game.Tap("StatisticsButton");
			Assert.True(game.WaitFor("Popup opened: Statistics", 5f));
		}

		private static bool LoggedAfter(GameRun game, int from, string text, float seconds)
		{
			return EngineHost.RunUntil(() => game.Log.Skip(from).Any(l => l.Contains(text)), seconds);
		}

		[Fact]
		public void PrizeTableCheatSlotIsWhatTheSpinPays()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Cheat(game, 11);
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("Result: Cash-100000,   Spins: 49,   Updated Cash: 150000", 15f));
				Assert.Equal(150000, player.Cash);
				Assert.Equal(49, player.Spins);
			}
		}

		[Fact]
		public void SpinsWonFillTheSpinBarFromTheServersCount()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Cheat(game, 3);
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("Spin bar: 59/50 spins", 15f));
				Assert.Equal(59, GameManager.Instance.Spins);
			}
		}

		[Fact]
		public void LongPressRunsAutoSpinWithFastSpinsUntilTheBackKey()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Cheat(game, 7);
				Input.Hold(EngineHost.FindByName("WheelButton"), 3f);
				Assert.True(game.WaitFor("Spin Type: Auto,   Result: Cash-50000", 15f));
				Assert.True(game.WaitFor("Spin Type: Fast,   Result: Cash-50000", 15f));
				Input.PressKey(KeyCode.Escape);
				EngineHost.RunFor(5f);
				var spins = player.Spins;
				EngineHost.RunFor(5f);
				Assert.True(spins <= 47, "auto spin made " + (50 - spins) + " spins");
				Assert.Equal(spins, player.Spins);
				Assert.Equal(50000 + (50 - spins) * 50000, player.Cash);
			}
		}

		// The settings' auto spin switch turns auto spin off: a long press then spins once, as a tap does (from the island
		// after the server's autospin_min_island; on that island each reply turns the setting on again).
		[Fact]
		public void TheSettingsSwitchTurnsAutoSpinOff()
		{
			// On a new player's island, the minimum island for auto spin: the server resends no island it has not changed.
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Cheat(game, 7);
				game.Tap("SideMenuButton");
				EngineHost.RunFor(2f);
				game.Tap("SettingsButton");
				EngineHost.RunFor(2f);
				game.Tap("AutoSpinSwitch");
				Assert.True(game.WaitFor("Auto Spin Setting: False", 2f));
				game.Tap("SettingsBackButton");
				EngineHost.RunFor(1f);
				game.Tap("SideMenuButton");
				EngineHost.RunFor(2f);
				Input.Hold(EngineHost.FindByName("WheelButton"), 3f);
				Assert.True(game.WaitFor("Spin Type: Regular", 15f));
				EngineHost.RunFor(8f);
				Assert.False(game.Logged("AutoSpin_Start"));
				Assert.Equal(49, player.Spins);
			}
		}

		[Fact]
		public void AttackOnARandomTargetPaysItsGold()
		{
			// With share mode off and a target who is no Facebook friend, the result popup's one button is OK.
			var server = new GameServer.Server();
			server.Start(0);
			server.Game.Data.Variables["share_game_enabled"] = false;
			try
			{
				using (var game = GameRun.Player(p => { }, out var player, server))
				{
					Cheat(game, 1);
					SpinToAttack(game);
					Assert.True(TopMenu.Instance.IsVisible);
					Assert.Equal(AttackMenu.Instance.CurrentTarget.Name, TopMenu.Instance.Title.text);
					game.Tap("ShipAttackButton");
					Assert.True(game.WaitFor("Attack complete:    gained gold: ", 10f));
					var line = game.Log.First(l => l.Contains("Attack complete:"));
					var gold = int.Parse(line.Split("gained gold: ")[1].Split(',')[0]);
					Assert.Equal(50000 + gold, player.Cash);
					Assert.True(game.WaitFor("Action popup: ", 10f));
					EngineHost.RunFor(1f);
					game.Tap("ActionPopupOkButton");
					Assert.True(game.WaitFor("View transition from: Attack to: Wheel", 10f));
					Assert.False(game.Logged("'TopMenu' is inactive"));
					OpenStatistics(game);
				}
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void LiveAttackAlertGoesAwayBeforeTheAttacksResult()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Cheat(game, 1);
				SpinToAttack(game);
				// The target attacks the player meanwhile: the attack's reply carries it as live news.
				var news = new GameServer.NewsEntry { Type = GameServer.NewsType.Attack, ByKey = player.Pending.TargetKey, Item = "Ships", Result = GameServer.AttackResult.DamagedItem };
				player.News.Add(news);
				player.Unsent.Add(news);
				game.Tap("ShipAttackButton");
				Assert.True(game.WaitFor("just attacked you", 10f));
				Assert.True(game.WaitFor("View transition from: Attack to: Wheel", 20f));
				EngineHost.RunFor(3f);
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("Spins: 48", 15f));
			}
		}

		[Fact]
		public void RaidTakesTheAmountOfTheChosenIsland()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Cheat(game, 6);
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("View transition from: Wheel to: Steal", 15f));
				EngineHost.RunFor(3f);
				var amounts = player.Pending.CashAmounts;
				Assert.Equal(3, amounts.Length);
				game.Tap("StealButton2");
				Assert.True(game.WaitFor("Stole amount:    " + amounts[1] + " ", 10f));
				Assert.Equal(50000 + amounts[1], player.Cash);
				Assert.True(game.WaitFor("StealIsland StealIsland1: ", 10f));
				Assert.True(game.WaitFor("StealIsland StealIsland3: ", 10f));
				Assert.True(game.WaitFor("StealIsland StealIsland2: ", 10f));
				Assert.True(game.WaitFor("Action popup: ", 10f));
				// The raid's share sends the raid's text, not its title again.
				game.Tap("ShareGameActionButton");
				Assert.True(game.WaitFor("Share intent: subject \"Treasure!\", text \"I raided an island. ", 5f));
				Assert.True(game.WaitFor("View transition from: Steal to: Wheel", 10f));
				Assert.Equal("Spin bar: 49/50 spins", game.Log.Last(l => l.StartsWith("Spin bar: ")));
				OpenStatistics(game);
			}
		}

		[Fact]
		public void ShieldBlocksTheFirstAttackThenNewsAtLoginAndRevenge()
		{
			var server = new GameServer.Server();
			server.Start(0);
			var anneDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			try
			{
				// Anne: a shield and nothing built yet, then she leaves.
				GameServer.Player anne, b;
				using (GameRun.Player(p => { p.Name = "Anne"; p.Shields = 1; }, out anne, server, anneDir))
				{
				}
				using (var bart = GameRun.Player(p => { p.Name = "Bart"; p.Island.Ship.Level = 1; }, out b, server))
				{
					// Her empty island has nothing to attack: Bart's attack goes to a bot.
					Cheat(bart, 1);
					SpinToAttack(bart);
					Assert.False(bart.Logged("Attack target: Anne"));
					bart.Tap("ShipAttackButton");
					Assert.True(bart.WaitFor("View transition from: Attack to: Wheel", 20f));
					EngineHost.RunFor(2f);
					// With a ship she is the only other player to attack, twice: the shield blocks the first shot.
					anne.Island.Ship.Level = 2;
					var from = bart.Log.Count;
					SpinToAttack(bart);
					bart.Tap("ShipAttackButton");
					Assert.True(LoggedAfter(bart, from, "Action popup: Anne blocked your attack!", 15f));
					Assert.Equal(0, anne.Shields);
					Assert.True(LoggedAfter(bart, from, "View transition from: Attack to: Wheel", 10f));
					EngineHost.RunFor(2f);
					from = bart.Log.Count;
					SpinToAttack(bart);
					bart.Tap("ShipAttackButton");
					Assert.True(LoggedAfter(bart, from, "Action popup: You damaged Anne's ship", 15f));
					Assert.True(anne.Island.Ship.IsDamaged);
				}
				// Anne comes back: the news queued at login open over her island's shop once its out-of-cash
				// offer closes, and list both attacks; closed, they leave her to play on; her attack spin offers
				// Bart for revenge only while his island has an item to attack.
				anne.Cash = 1000;
				using (var game = new GameRun(server, anneDir).Start())
				{
					Assert.True(game.Logged("[Unread] NewsItem(Attack: by Bart Attacked item: Ships, Result is: Shield"));
					game.Tap("SideMenuButton");
					EngineHost.RunFor(2f);
					game.Tap("ShopButton");
					EngineHost.RunFor(4f);
					game.Tap("ShopShips2");
					Assert.True(game.WaitFor("Opening message popup of type: OutOfCash", 5f));
					EngineHost.RunFor(1f);
					game.Tap("OutOfCashCloseButton");
					Assert.True(game.WaitFor("News 0: Bart attacked your Ships (DamagedItem)", 10f));
					Assert.True(game.WaitFor("News 1: Bart attacked your Ships (Shield)", 10f));
					Assert.False(game.Logged("Coroutine couldn't be started"));
					EngineHost.RunFor(3f);
					game.Tap("TopMenuCloseButton");
					EngineHost.RunFor(3f);
					game.Tap("SideMenuButton");
					EngineHost.RunFor(2f);
					game.Tap("SideMenuWheelButton");
					Assert.True(game.WaitFor("View transition from: MyIslandView to: Wheel", 10f));
					EngineHost.RunFor(3f);
					Cheat(game, 1);
					b.Island.Ship.Level = 0;
					var from = game.Log.Count;
					SpinToAttack(game);
					Assert.False(game.Logged("Revenge target 0: Bart"));
					// The closed news leave the back key alone: it asks to leave, and the target's top bar stays.
					Input.PressKey(KeyCode.Escape);
					Assert.True(game.WaitFor("Exit popup: leave the game?", 5f));
					Assert.True(TopMenu.Instance.IsVisible);
					game.Tap("ExitPlayButton");
					EngineHost.RunFor(1f);
					game.Tap("ShipAttackButton");
					Assert.True(LoggedAfter(game, from, "View transition from: Attack to: Wheel", 20f));
					EngineHost.RunFor(3f);
					b.Island.Ship.Level = 1;
					SpinToAttack(game);
					Assert.True(game.Logged("Revenge target 0: Bart"));
					game.Tap("RevengeTarget0");
					Assert.True(game.WaitFor("Attack target: Bart (Revenge)", 5f));
					EngineHost.RunFor(4f);
					game.Tap("ShipAttackButton");
					Assert.True(game.WaitFor("v3.2/attack/revenge", 10f));
					Assert.True(game.WaitFor("Action popup: You damaged Bart's ship", 15f));
				}
			}
			finally
			{
				server.Stop();
			}
		}
	}
}
