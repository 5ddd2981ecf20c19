// Avatars, statistics, settings and the back button (jobs 14, 23, 27, 30) from the start, through the side menu's buttons.
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class AvatarsTests
	{
		private static void OpenPage(GameRun game, string button)
		{
			game.Tap("SideMenuButton");
			game.WaitFor("never", 2f);
			game.Tap(button);
			game.WaitFor("never", 2f);
		}

		[Fact]
		public void ChestTheServerRefusesForLackOfCash()
		{
			GameServer.Player player;
			using (var game = GameRun.Player(p => p.Cash = 1000, out player))
			{
				OpenPage(game, "MyPiratesButton");
				game.Tap("BuyChestButton");
				Assert.True(game.WaitFor("User FAILED to buy Pirate Avatar", 5f));
				Assert.True(game.Logged("PlayerNotEnoughCash"));
				Assert.Equal(1000, player.Cash);
				Assert.Equal(2, player.Avatars.Count);
			}
		}

		[Fact]
		public void StatisticsShownFromTheLogin()
		{
			using (var game = new GameRun().Start())
			{
				OpenPage(game, "MyPiratesButton");
				game.Tap("StatisticsButton");
				Assert.True(game.WaitFor("Statistics: Attacks blocked", 5f));
			}
		}

		[Fact]
		public void LanguageSwitchedAndPushTurnedOffAreSent()
		{
			GameServer.Player player;
			using (var game = GameRun.Player(p => { }, out player))
			{
				OpenPage(game, "SettingsButton");
				game.Tap("SwitchLanguageButton");
				Assert.True(game.WaitFor("Language switched to: Spanish", 5f));
				Assert.True(game.WaitFor("v3.5/set/language", 5f));
				game.Tap("PushToggle");
				game.WaitFor("never", 2f);
				Assert.False(player.PushEnabled);
				Assert.NotEqual("en", player.Language);
			}
		}

		[Fact]
		public void BackButtonAsksThenCloses()
		{
			using (var game = new GameRun().Start())
			{
				UnityEngine.Input.PressKey(UnityEngine.KeyCode.Escape);
				Assert.True(game.WaitFor("Exit popup: leave the game?", 5f));
				game.Tap("ExitButton");
				Assert.True(game.WaitFor("Quit Application", 5f));
			}
		}
	}
}
