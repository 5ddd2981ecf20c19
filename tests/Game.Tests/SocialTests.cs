// Facebook connect and invites, maties, gifts, the leaderboard and sharing (jobs 17-21, 24), two players on one server.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class SocialTests
	{
		// A player's typing into the named input field.
		static void Type(string field, string text)
		{
			EngineHost.FindByName(field).GetComponent<InputField>().text = text;
		}

		// Waits for the log text; a failure shows the log's last lines.
		static void Expect(GameRun game, string text, float seconds)
		{
			Assert.True(game.WaitFor(text, seconds), "no \"" + text + "\" in:\n" + string.Join("\n", game.Log.Skip(Math.Max(0, game.Log.Count - 25))));
		}

		static string NewDir()
		{
			return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		}

		// The side menu slides open before its buttons answer.
		static void OpenSideMenu(GameRun game)
		{
			game.Tap("SideMenuButton");
			EngineHost.RunFor(1.5f);
		}

		[Fact]
		public void FacebookConnectLogsInAgainWithItsIdAndInvitesTheFriends()
		{
			using (var game = new GameRun().Start())
			{
				game.Tap("FacebookConnectButton");
				Expect(game, "[CKMCLIENT]::Login> AT=***, FBID=100000000000001", 20f);
				Expect(game, "Login: name: Local Player", 20f);
				Assert.True(LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
				// The first connect of a device player pays the connect bonus (50 spins and 100,000 cash with the server's data).
				Assert.Equal(100, LoginResponseContainer.LoginResponse.PlayerState.Spins);
				Expect(game, "Session started", 20f);

				OpenSideMenu(game);
				game.Tap("InviteMatiesButton");
				Expect(game, "Popup opened: InviteMaties", 5f);
				game.Tap("FacebookInviteButton");
				Expect(game, "[Invite] Invite friends and get +10 spins each (2 friends)", 5f);
				// A row a friend, each showing the spins its invite earns.
				Assert.Equal(new[] { "+10", "+10" }, UnityEngine.Object.FindObjectsOfType<InviteItem>().Select(i => i.SpinAmount.text));
				game.Tap("SendInvitesButton");
				Expect(game, "[Invite] Full invite bonus received", 5f);
				Assert.True(game.Logged("[Invite] Invites sent to 2 friends"));
				// Inviting them all pays the full invite bonus (50 spins with the server's data).
				Expect(game, "Spin bar: 150/50 spins", 5f);
			}
		}

		[Fact]
		public void AMateyIsFoundByCodeRequestedAcceptedListedAndRemoved()
		{
			var server = new GameServer.Server();
			server.Start(0);
			var first = NewDir();
			string code;
			try
			{
				using (var game = new GameRun(server, first).Start())
					code = LoginResponseContainer.LoginResponse.ShortCode;
				using (var game = GameRun.Player(p => p.Name = "Captain Bob", out _, server))
				{
					game.Tap("FriendsConnectorIndicator");
					game.Tap("AddMatiesButton");
					game.Tap("InsertCodeButton");
					// One's own code is not searched for; another's is, whatever its case.
					Type("FriendCodeInput", LoginResponseContainer.LoginResponse.ShortCode);
					game.Tap("SearchCodeButton");
					Type("FriendCodeInput", code.ToLowerInvariant());
					game.Tap("SearchCodeButton");
					Expect(game, "[Maties] Found", 5f);
					Assert.Single(game.Log, l => l.StartsWith("Sending request: GetPlayerByCodeRequest"));
					game.Tap("SendFriendRequestButton");
					Expect(game, "[Maties] Friend request sent", 5f);
				}
				using (var game = new GameRun(server, first).Start())
				{
					game.Tap("FriendsConnectorIndicator");
					Expect(game, "[Maties] You have no maties yet", 5f);
					game.Tap("WoodBarRightButton");
					Expect(game, "[Maties] 1 requests are waiting", 5f);
					game.Tap("AyeButton");
					Expect(game, "is now your matey", 5f);
					game.Tap("WoodBarLeftButton");
					Expect(game, "[Maties] Matey:", 5f);
					// Typing in the search field filters the list by name, once the typing pauses.
					Type("MatiesSearchField", "kate");
					Expect(game, "MyMatiesList lists 0 items", 2f);
					var listed = game.Log.Count(l => l.Contains("MyMatiesList lists 1 items"));
					Type("MatiesSearchField", "BOB");
					Assert.True(EngineHost.RunUntil(() => game.Log.Count(l => l.Contains("MyMatiesList lists 1 items")) > listed, 2f));
					game.Tap("RemoveMateyButton");
					game.Tap("RemoveMateyYesButton");
					Expect(game, "[SQS] Event Maties_Remove", 5f);
					Assert.Equal(0, MideRel.JellyServiceLocator.FriendsManager.FriendsCount);
				}
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void GiftsFromTwoMatiesAreBothClaimedAndTheLeaderboardListsThem()
		{
			var server = new GameServer.Server();
			server.Start(0);
			var receiverDir = NewDir();
			GameServer.Player receiver = null, sender = null;
			// The receiver's maties are the two senders already (the maties test makes them so through the game).
			server.Game.NewPlayerMade = p =>
			{
				if (receiver == null)
				{
					receiver = p;
					p.Name = "Anne Bonny";
					return;
				}
				sender = sender ?? p;
				p.Friends.Add(receiver.Key);
				receiver.Friends.Add(p.Key);
			};
			try
			{
				new GameRun(server, receiverDir).Start().Dispose();
				using (var game = new GameRun(server).Start())
				{
					// A login again (the Facebook connect) leaves the gifts' earlier session in use.
					game.Tap("FacebookConnectButton");
					Expect(game, "Login: name: Local Player", 20f);
					Expect(game, "Spin bar: 100/50 spins", 20f);
					OpenSideMenu(game);
					game.Tap("LeaderboardsButton");
					Expect(game, "[Leaderboard] Friends leaderboard, 2 pirates", 5f);
					EngineHost.RunFor(1f);
					game.Tap("LeaderboardItem0");
					Expect(game, "ViewIsland AttackIsland: Anne Bonny", 10f);
					Expect(game, "Viewed island 1:", 10f);
					EngineHost.RunFor(1f);
					game.Tap("WoodBarRibbonButton");
					Expect(game, "Top wood bar closed", 5f);
					Expect(game, "View transition from: ViewIsland to: Wheel", 5f);

					game.Tap("GiftingIndicator");
					game.Tap("GiftBox1");
					game.Tap("SelectAllMatiesButton");
					game.Tap("SendGiftsButton");
					Expect(game, "[Gifts] Gifts sent to 1 maties", 5f);
				}
				// A matey gets one gift a day from a player.
				Assert.Equal(new[] { receiver.Key }, sender.SentGiftTo.ToArray());
				using (var game = new GameRun(server).Start())
				{
					game.Tap("GiftingIndicator");
					game.Tap("GiftBox0");
					game.Tap("SelectAllMatiesButton");
					game.Tap("SendGiftsButton");
					Expect(game, "[Gifts] Gifts sent to 1 maties", 5f);
				}
				var spins = receiver.Spins;
				var cash = receiver.Cash;
				using (var game = new GameRun(server, receiverDir).Start())
				{
					game.Tap("GiftingIndicator");
					game.Tap("WoodBarRightButton");
					Expect(game, "[Gifts] 2 gifts to claim", 5f);
					// Each claim button is tapped in turn: a claimed row's button no longer answers.
					game.Tap("ClaimGiftButton");
					Expect(game, "[Gifts] Claimed", 5f);
					game.Tap("ClaimGiftButton");
					Assert.True(EngineHost.RunUntil(() => game.Log.Count(l => l.StartsWith("[Gifts] Claimed")) == 2, 5f), "the second gift was not claimed");
				}
				Assert.Equal(spins + 5, receiver.Spins);
				Assert.Equal(cash + 25000, receiver.Cash);
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void SharingHandsTheMateyLinkAndTheGameLinkToTheShareService()
		{
			using (var game = new GameRun().Start())
			{
				var code = LoginResponseContainer.LoginResponse.ShortCode;
				var link = game.Server.BaseAddress + "invite/" + code;
				OpenSideMenu(game);
				game.Tap("InviteMatiesButton");
				Expect(game, "Popup opened: InviteMaties", 5f);
				game.Tap("ShareCodeButton");
				Expect(game, "[Maties] Sharing link " + link, 5f);
				Assert.Contains(game.Log, l => l.StartsWith("[AndroidShareGameService]") && l.Contains("Add me as a matey with my code " + code + ": " + link));
				game.Tap("CloseInviteMatiesButton");

				OpenSideMenu(game);
				game.Tap("ShareGameButton");
				Expect(game, "ShareGame: [MainMenuClick]", 5f);
				Assert.Contains(game.Log, l => l.StartsWith("[AndroidShareGameService]") && l.EndsWith(" " + link + "\""));
			}
		}

		// With share mode off, the result of an attack on a Facebook friend offers the brag, posted on the friend's wall.
		[Fact]
		public void AnAttackOnAFacebookFriendIsBraggedOnTheirWall()
		{
			var server = new GameServer.Server();
			server.Start(0);
			server.Game.Data.Variables["share_game_enabled"] = false;
			var friends = Facebook.Unity.FacebookStandInSettings.PlayingFriends;
			try
			{
				GameRun.Player(p =>
				{
					p.Fbid = "200000000000002";
					p.Name = "Anne Bonny";
					p.Island.Ship.Level = 1;
				}, out _, server).Dispose();
				server.Game.NewPlayerMade = null;
				Facebook.Unity.FacebookStandInSettings.PlayingFriends = new[] { "200000000000002" };
				using (var game = new GameRun(server).Start())
				{
					game.Tap("FacebookConnectButton");
					Expect(game, "Login: name: Local Player", 20f);
					Expect(game, "Spin bar: 100/50 spins", 20f);
					EngineHost.RunFor(3f);
					// Share mode off takes the side menu's share button away.
					Assert.Null(EngineHost.FindByName("ShareGameButton"));
					CoreLoopTests.Cheat(game, 1);
					game.Tap("WheelButton");
					Expect(game, "Attack target: Anne Bonny", 10f);
					EngineHost.RunFor(4f);
					game.Tap("ShipAttackButton");
					Expect(game, "Action popup: You damaged Anne Bonny's ship", 15f);
					Assert.Contains(game.Log, l => l.Contains("v4.0/attack/friend"));
					game.Tap("BragButton");
					Expect(game, "[Brag] Posting to 200000000000002: I just damaged your ship!", 5f);
					Expect(game, "Brag posted successfully", 5f);
				}
			}
			finally
			{
				Facebook.Unity.FacebookStandInSettings.PlayingFriends = friends;
				server.Stop();
			}
		}

		// A disconnect from Facebook goes back to the login; Play as a guest then meets the saved Facebook game, and OK goes on with it.
		[Fact]
		public void AfterAFacebookDisconnectPlayOffersTheSavedFacebookGame()
		{
			using (var game = new GameRun().Start())
			{
				game.Tap("FacebookConnectButton");
				Expect(game, "Login: name: Local Player", 20f);
				Expect(game, "Session started", 20f);
				var key = LoginResponseContainer.LoginResponse.Key;
				OpenSideMenu(game);
				game.Tap("SettingsButton");
				EngineHost.RunFor(1.5f);
				game.Tap("FacebookDisconnectButton");
				game.Tap("DisconnectButton");
				Expect(game, "Facebook logout success", 10f);
				Assert.True(EngineHost.RunUntil(() => EngineHost.FindByName("PlayButton") != null, 20f));
				game.Tap("PlayButton");
				Expect(game, "Template popup opened: GameSaveConflict", 5f);
				game.Tap("OkButton");
				Assert.True(EngineHost.RunUntil(() => game.Log.Count(l => l.Contains("Total loading time")) == 3, 30f), "the saved Facebook game was not loaded");
				Assert.Equal(2, game.Log.Count(l => l.Contains("FBID=100000000000001")));
				Assert.Equal(key, LoginResponseContainer.LoginResponse.Key);
			}
		}

		// A shield won with the shields full is offered to a matey through the tab shown with it (the name filter lists the maties
		// whose names hold the typed text); the matey gets it and the wheel goes on.
		[Fact]
		public void TheFourthShieldIsSentToAMateyAndTheWheelGoesOn()
		{
			var server = new GameServer.Server();
			server.Start(0);
			try
			{
				GameRun.Player(p => p.Name = "Anne Bonny", out var matey, server).Dispose();
				using (var game = GameRun.Player(p =>
				{
					p.Shields = 3;
					p.Friends.Add(matey.Key);
					matey.Friends.Add(p.Key);
				}, out _, server))
				{
					CoreLoopTests.Cheat(game, 4);
					game.Tap("WheelButton");
					Expect(game, "[Shield] Your shields are full - send this shield to a matey?", 15f);
					game.Tap("SendShieldTabButton");
					Expect(game, "SendShieldFriendsList lists 1 items", 5f);
					Type("ShieldMateyFilter", "kate");
					Expect(game, "SendShieldFriendsList lists 0 items", 1f);
					Type("ShieldMateyFilter", "bON");
					Assert.Equal(2, game.Log.Count(l => l.Contains("SendShieldFriendsList lists 1 items")));
					game.Tap("ShieldMateyButton");
					game.Tap("SendShieldButton");
					Expect(game, "[Shield] Shield sent to your matey", 10f);
					Assert.Equal(1, matey.Shields);
					game.Tap("WheelButton");
					Expect(game, "Spins: 48", 15f);
				}
			}
			finally
			{
				server.Stop();
			}
		}
	}
}
