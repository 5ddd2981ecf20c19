// The islands (jobs 6 to 9): build and repair items, finish an island, completed islands (hire a worker, claim the gold), the daily slot machine and its chest.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class IslandsTests
	{
		// A side menu button, after the menu slid open, then the view it leads to.
		private static void Open(GameRun game, string button)
		{
			game.Tap("SideMenuButton");
			EngineHost.RunFor(2f);
			game.Tap(button);
			EngineHost.RunFor(4f);
		}

		[Fact]
		public void ShopBuildsAnItemAndRepairsADamagedOne()
		{
			using (var game = GameRun.Player(p => { }, out var player))
			{
				Open(game, "ShopButton");
				game.Tap("ShopShips1");
				Assert.True(game.WaitFor("Built the ship (level 1) on island 1 for 20,000; cash left 30,000", 5f));
				Assert.Equal(1, player.Island.Ship.Level);
				Assert.Equal(30000, player.Cash);
				// Attacked meanwhile: the next answer brings the damaged ship, shown as a half-price fix.
				player.Island.Ship.IsDamaged = true;
				game.Tap("ShopAnimals1");
				Assert.True(game.WaitFor("Built the animal (level 1)", 5f));
				EngineHost.RunFor(1f);
				game.Tap("ShopShips1");
				Assert.True(game.WaitFor("Repaired the ship (level 1) on island 1 for 10,000", 5f));
				Assert.False(player.Island.Ship.IsDamaged);
				Assert.Equal(0, player.Cash);
			}
		}

		[Fact]
		public void TheLastItemFinishesTheIslandAndTheShipSailsToTheNext()
		{
			using (var game = new GameRun())
			{
				// Island 1 mines gold once finished, so the map opens on arrival at island 2.
				game.Server.Game.Data.Variables["completed_island_unlock_level"] = 1;
				GameServer.Player player = null;
				game.Server.Game.NewPlayerMade = p =>
				{
					player = p;
					p.Cash = 100000;
					foreach (var item in p.Island.Items())
						item.Level = 5;
					p.Island.Ship.Level = 4;
				};
				game.Start();
				Open(game, "ShopButton");
				game.Tap("ShopShips5");
				Assert.True(game.WaitFor("Island 1 is complete", 5f));
				Assert.True(game.WaitFor("Player finished island level: 1", 8f), string.Join("\n", game.Log));
				game.Tap("NextIslandButton");
				Assert.True(game.WaitFor("My island 2", 20f), string.Join("\n", game.Log.Skip(game.Log.Count - 60)));
				Assert.Equal(2, player.Island.Level);
				// The map opened on arrival is closed, and the wheel spins again.
				Assert.True(game.WaitFor("Your finished islands can mine gold", 40f));
				EngineHost.RunFor(3f);
				game.Tap("IslandMapCloseButton");
				EngineHost.RunFor(2f);
				Open(game, "SideMenuWheelButton");
				game.Tap("WheelButton");
				Assert.True(game.WaitFor("Spin Type: Regular", 10f));
			}
		}

		[Fact]
		public void AWorkerIsHiredOnACompletedIslandAndItsGoldClaimed()
		{
			using (var game = GameRun.Player(p =>
			{
				// Island 1 finished, with one worker (a hired worker keeps the islands open below the unlock level).
				p.Cash = 300000;
				p.Island.Level = 2;
				p.Completed.Add(new GameServer.CompletedIsland { IslandIndex = 1, UpgradeLevel = 1 });
				p.Bucket = 30000;
			}, out var player))
			{
				Open(game, "MyIslandsButton");
				game.Tap("Island 1");
				EngineHost.RunFor(1f);
				game.Tap("PirateShopItem2");
				Assert.True(game.WaitFor("Island 1: 2 of 5 worker pirates, $45,000 a day", 5f));
				Assert.True(game.Logged("Cash after purchase: 100000"));
				Assert.Equal(2, player.Completed[0].UpgradeLevel);
				EngineHost.RunFor(2f);
				game.Tap("ClaimGoldButton");
				Assert.True(game.WaitFor("of mined gold; cash 130,0", 5f));
				Assert.InRange(player.Cash, 130000, 130100);
			}
		}

		[Fact]
		public void AWorkerBeyondThePlayersCashIsRefused()
		{
			// Past the server's unlock level (2) the islands open with no worker yet.
			using (var game = GameRun.Player(p =>
			{
				p.Island.Level = 3;
				p.Completed.Add(new GameServer.CompletedIsland { IslandIndex = 1 });
			}, out var player))
			{
				Open(game, "MyIslandsButton");
				game.Tap("Island 1");
				EngineHost.RunFor(1f);
				game.Tap("PirateShopItem1");
				Assert.True(game.WaitFor("Opening message popup of type: OutOfCash", 5f));
				Assert.True(game.Logged("Received error from server: PlayerNotEnoughCash"));
				Assert.Equal(0, player.Completed[0].UpgradeLevel);
				Assert.Equal(50000, player.Cash);
			}
		}

		[Fact]
		public void TheLastIslandFinishedSaysNewIslandsAreComing()
		{
			using (var game = GameRun.Player(p =>
			{
				p.Island.Level = 3;
				foreach (var item in p.Island.Items())
					item.Level = 5;
			}, out _))
			{
				Open(game, "IslandViewButton");
				Assert.True(game.WaitFor("Action popup: You can keep playing on this island. NEW islands are coming soon!", 5f));
			}
		}

		[Fact]
		public void ASlotSpinPaysOutAndTheFifthOpensTheChest()
		{
			using (var game = GameRun.Player(p => p.FreeSlotSpinsCount = 4, out var player))
			{
				Open(game, "DailyBonusButton");
				var cash = player.Cash;
				game.Tap("SlotMachineButton");
				Assert.True(game.WaitFor("Slot machine reward: ", 10f));
				Assert.True(player.Cash > cash);
				EngineHost.RunFor(6f);
				game.Tap("TreasureChest");
				EngineHost.RunFor(2f);
				for (var i = 0; i < 10; i++)
					game.Tap("Lock");
				Assert.True(game.WaitFor("Treasure chest: +$250,000", 10f));
				Assert.Equal(0, player.FreeSlotSpinsCount);
			}
		}
	}
}
