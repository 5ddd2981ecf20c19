// Avatars, the first-time name, statistics, settings, achievements, rating and the back button (jobs 14, 15, 23, 27-30) from the start, through the side menu's buttons.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit runs the classes of one collection one at a time, never in parallel; these tests drive
	/// static engine state such as Input, PlayerPrefs and GUIManager.Instance, which parallel runs
	/// would share.
	/// </summary>
	[Collection("Engine")]
	public class AvatarsTests
	{
		/// <summary>
		/// Opens a page from the side menu. WaitFor on the text "never", whose result is ignored,
		/// only lets the game run two seconds, first so the menu can open and then so the page can
		/// load.
		/// </summary>
		private static void OpenPage(GameRun game, string button)
		{
			game.Tap("SideMenuButton");
			game.WaitFor("never", 2f);
			game.Tap(button);
			game.WaitFor("never", 2f);
		}

		[Fact]
		public void AvatarChosenAndChestBoughtAreSentToTheServer()
		{
			GameServer.Player player;
			// The player starts with 150000 cash; the last assertion expects the chest to take all
			// of it, leaving 0.
			using (var game = GameRun.Player(p => p.Cash = 150000, out player))
			{
				OpenPage(game, "MyPiratesButton");
				game.Tap("AvatarIcon 2_common_pirate_avatar");
				game.Tap("SecondPageBackButton");
				game.WaitFor("never", 2f);
				// The chosen avatar is expected on the server only after the page is left and the
				// side menu is tapped again, so the wait follows these taps rather than the icon
				// tap.
				game.Tap("SideMenuButton");
				Assert.True(game.WaitFor("Pirate avatar 2_common_pirate_avatar set on the server", 5f));
				Assert.Equal("2_common_pirate_avatar", player.Avatar);
				OpenPage(game, "MyPiratesButton");
				game.Tap("BuyChestButton");
				Assert.True(game.WaitFor("New pirate revealed", 10f));
				game.Tap("UseNowButton");
				// The player starts with two avatars (as ChestTheServerRefusesForLackOfCash
				// asserts), so the revealed pirate is the third, at index 2, and Use now must send
				// that one.
				Assert.True(game.WaitFor("Pirate avatar " + player.Avatars[2] + " set on the server", 5f));
				Assert.Equal(0, player.Cash);
			}
		}

		[Fact]
		public void NameTakenIsRefusedThenAFreeOneSaved()
		{
			using (var game = new GameRun())
			{
				// Before the game starts, a login with the UDID rival makes a first player, which
				// this hook names Blackbeard, so the name is already taken.
				game.Server.Game.NewPlayerMade = p => p.Name = "Blackbeard";
				game.Server.Game.Handle("v4.0/login", "{\"UDID\":\"rival\"}");
				GameServer.Player player = null;
				// The hook is swapped so that the game's own new player, made on start, is caught
				// for the final assertion.
				game.Server.Game.NewPlayerMade = p => player = p;
				game.Start();
				OpenPage(game, "MyPiratesButton");
				game.Tap("EnterNameButton");
				Assert.True(game.WaitFor("Popup opened: AvatarEnterName", 5f));
				// Typed in lower case, the name is still expected to be refused, so the server's
				// check must ignore case.
				UnityEngine.GameObject.Find("PirateNameField").GetComponent<UnityEngine.UI.InputField>().text = "blackbeard";
				game.Tap("SaveNameButton");
				Assert.True(game.WaitFor("Received error from server: NameAlreadyInUse", 5f));
				// A name with letters beyond ASCII reaches the server as typed.
				UnityEngine.GameObject.Find("PirateNameField").GetComponent<UnityEngine.UI.InputField>().text = "Rødbeard";
				game.Tap("SaveNameButton");
				Assert.True(game.WaitFor("Popup closed: AvatarEnterName", 5f));
				Assert.Equal("Rødbeard", player.Name);
			}
		}

		[Fact]
		public void RatingAfterTheIslandRoutesLowToSupportAndHighToTheStore()
		{
			using (var game = new GameRun())
			{
				// The rating comes on reaching rate_us_popup_level unless completed islands unlock there too.
				game.Server.Game.Data.Variables["completed_island_unlock_level"] = 5;
				// Every island item at level 5, the ship at 4 and 100000 cash leave buying
				// ShopShips5 as the step that finishes island level 1.
				game.Server.Game.NewPlayerMade = p =>
				{
					foreach (var item in p.Island.Items())
						item.Level = 5;
					p.Island.Ship.Level = 4;
					p.Cash = 100000;
				};
				game.Start();
				OpenPage(game, "ShopButton");
				game.WaitFor("never", 2f);
				game.Tap("ShopShips5");
				Assert.True(game.WaitFor("Player finished island level: 1", 8f));
				game.Tap("NextIslandButton");
				Assert.True(game.WaitFor("Opening message popup of type: Rating", 40f));
				// Three stars lead to the support button; five stars, below, lead to the store
				// button.
				game.Tap("RatingStar3");
				game.Tap("RatingSupportButton");
				Assert.True(game.WaitFor("Application.OpenURL: https://support", 5f));
				// Each button and the back key close the rating popup, and the back key then acts again (on the island it goes to the wheel).
				Assert.True(game.WaitFor("Popup_Closed {PopupActionTaken=Empty,PopupType=Rating", 5f));
				Assert.True(Input.IsHidden(EngineHost.FindTouchable("RatingSupportButton")));
				// The popup is then opened directly through GUIManager, without replaying the
				// island, to try the other ways of closing it.
				GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating, false);
				game.WaitFor("never", 2f);
				game.Tap("RatingStar5");
				game.Tap("RatingStoreButton");
				Assert.True(game.WaitFor("Application.OpenURL: market://details", 5f));
				// Each closing logs one more Popup_Closed line, so counts of 2 and then 3 show
				// that the store button and then the back key each closed the popup.
				Assert.True(EngineHost.RunUntil(() => game.Log.FindAll(l => l.Contains("Popup_Closed {PopupActionTaken=Empty,PopupType=Rating")).Count == 2, 5f));
				GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating, false);
				game.WaitFor("never", 2f);
				Input.PressKey(KeyCode.Escape);
				Assert.True(EngineHost.RunUntil(() => game.Log.FindAll(l => l.Contains("Popup_Closed {PopupActionTaken=Empty,PopupType=Rating")).Count == 3, 5f));
				game.WaitFor("never", 2f);
				// With the popup gone, this second back key acts on the island itself and moves to
				// the wheel.
				Input.PressKey(KeyCode.Escape);
				Assert.True(game.WaitFor("View transition from: MyIslandView to: Wheel", 5f));
			}
		}

		[Fact]
		public void PlayGamesSignInLogsInAgainThenTheCreditsAchievementIsReported()
		{
			using (var game = new GameRun().Start())
			{
				OpenPage(game, "SettingsButton");
				game.Tap("GameServicesButton");
				// Signed in from the settings, a guest is taken back to the login to log in with the Play Games id.
				Assert.True(game.WaitFor("Template popup opened: LoginControls", 10f));
				game.Tap("PlayButton");
				Assert.True(game.WaitFor("Game center Id = local-player", 15f));
				// Two "Total loading time" lines show that the game loaded twice: once on start
				// and again after the new login.
				Assert.True(EngineHost.RunUntil(() => game.Log.FindAll(l => l.Contains("Total loading time")).Count == 2, 20f));
				OpenPage(game, "SettingsButton");
				game.Tap("CreditsButton");
				Assert.True(game.WaitFor("[PlayGames stand-in] ReportProgress ACHIEVEMENT_ID_THANKS_GIVER_DEV", 5f));
			}
		}

		[Fact]
		public void ChestTheServerRefusesForLackOfCash()
		{
			GameServer.Player player;
			// With only 1000 cash the server is expected to refuse the chest, so the cash and the
			// two starting avatars must stay as they were.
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

		// The popup asks the server for the statistics, so a slot spin of this run shows in them.
		[Fact]
		public void StatisticsShowASlotSpinOfThisRun()
		{
			using (var game = new GameRun().Start())
			{
				OpenPage(game, "DailyBonusButton");
				game.WaitFor("never", 2f);
				game.Tap("SlotMachineButton");
				Assert.True(game.WaitFor("Slot machine reward: ", 10f));
				game.WaitFor("never", 6f);
				OpenPage(game, "MyPiratesButton");
				game.Tap("StatisticsButton");
				Assert.True(game.WaitFor("Statistics: ", 5f));
				var shown = game.Log.First(l => l.StartsWith("Statistics: "));
				Assert.Contains("; Slot spins 1;", shown);
				// The slot's cash is all the cash gained: Total cash shows it.
				var slotCash = shown.Split("Cash from slot ")[1].Split(';')[0];
				// slotCash is the text between "Cash from slot " and the next semicolon: for ";
				// Cash from slot 250; Total cash 250;" it is "250", which Total cash must match.
				Assert.Contains("; Total cash " + slotCash + ";", shown);
			}
		}

		[Fact]
		public void LanguageSwitchedAndPushTurnedOffAreSent()
		{
			var server = new GameServer.Server();
			server.Start(0);
			// The test owns this server and a fresh data folder named from a new Guid, so both
			// runs below share them and the second start finds what the first saved.
			var dataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
			try
			{
				GameServer.Player player;
				// An empty hook leaves the new player as the server makes it.
				using (var game = GameRun.Player(p => { }, out player, server, dataDir))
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
				// The next start comes back in Spanish, and the switch goes on from there.
				using (var game = new GameRun(server, dataDir).Start())
				{
					OpenPage(game, "SettingsButton");
					// Only lines logged after this count are searched, so a language line from
					// startup cannot satisfy the check.
					var from = game.Log.Count;
					game.Tap("SwitchLanguageButton");
					Assert.True(EngineHost.RunUntil(() => game.Log.Skip(from).Any(l => l.Contains("Language switched to: English")), 5f));
				}
			}
			finally
			{
				// The server stops even when an assertion fails.
				server.Stop();
			}
		}

		[Fact]
		public void EffectsMuteIsSavedAndASecondTapRestoresTheVolume()
		{
			using (var game = new GameRun().Start())
			{
				OpenPage(game, "SettingsButton");
				game.Tap("EffectsButton");
				game.WaitFor("never", 1f);
				// Each default is the opposite of the expected value, so a missing AudioVolume key
				// fails the check instead of passing by chance.
				Assert.Equal(0f, UnityEngine.PlayerPrefs.GetFloat("AudioVolume", 1f));
				game.Tap("EffectsButton");
				game.WaitFor("never", 1f);
				Assert.Equal(1f, UnityEngine.PlayerPrefs.GetFloat("AudioVolume", 0f));
			}
		}

		[Fact]
		public void BackButtonAsksThenCloses()
		{
			using (var game = new GameRun().Start())
			{
				// On the start screen the back key first asks to confirm; only ExitButton then
				// quits.
				UnityEngine.Input.PressKey(UnityEngine.KeyCode.Escape);
				Assert.True(game.WaitFor("Exit popup: leave the game?", 5f));
				game.Tap("ExitButton");
				Assert.True(game.WaitFor("Quit Application", 5f));
			}
		}
	}
}
