// The development build's admin panels and cheats, error reporting, cloud analytics and the trace log (job 31).
using System;
using System.Linq;
using MideRel;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class AdminTests
	{
		// Scene 1's admin panel: the server debug panel's old-client flag makes the login fail into the update popup.
		[Fact]
		public void ServerDebugPanelMakesTheLoginFailAsAnOldClient()
		{
			using (var game = new GameRun())
			{
				EngineHost.LoadScene(0);
				Assert.True(EngineHost.RunUntil(() => EngineHost.FindByName("PlayButton") != null, 20f));
				foreach (var name in new[] { "MasterAdminController", "ServerDebugAdminPanel", "ServerDebugAdminPanel.OnDebugActivateToggle", "ServerDebugAdminPanel.OnOldGameClientToggle", "PlayButton" })
					game.Tap(name);
				Assert.True(game.WaitFor("Template popup opened: UpdateClient", 20f));
				Assert.True(game.Logged("Error code is OldGameClient"));
				Assert.False(game.Logged("Total loading time"));
				game.Tap("OkButton");
				Assert.True(game.Logged("Application.OpenURL: market://"));
			}
		}

		// Scene 2: the slot machine's cheat call gives three tokens; the admin panel mails the trace log (its entries) to
		// the configured server; the preloader's cloud analytics events reached the engine's analytics.
		[Fact]
		public void CheatAndTraceLogReachTheServer()
		{
			GameServer.Player player = null;
			using (var game = new GameRun())
			{
				game.Server.Game.NewPlayerMade = p => player = p;
				game.Start();
				var tokens = player.SlotTokens;
				game.Tap("SlotCheatButton");
				Assert.True(game.WaitFor("+3 slot tokens", 5f));
				Assert.Equal(tokens + 3, player.SlotTokens);
				foreach (var name in new[] { "MasterAdminController", "MainAdminPanel", "MainAdminPanel.SendTraceLog" })
					game.Tap(name);
				Assert.True(EngineHost.RunUntil(() => Reports(game).Any(r => r.StartsWith("mail/send")), 5f));
				var mail = Reports(game).First(r => r.StartsWith("mail/send"));
				Assert.Contains("TraceLog DEV CLIENT", mail);
				Assert.Contains("Total loading time", mail);
				Assert.Contains("Total loading time", JellyServiceLocator.TraceLogManager.ExtractLogAsClearText("Main"));
				lock (Analytics.SentEvents)
					Assert.Contains(Analytics.SentEvents, e => e.Key == "Login_complete");
			}
		}

		// A logged exception is reported to the configured server (the queue named only in the body).
		[Fact]
		public void AnExceptionIsReportedToTheConfiguredServer()
		{
			using (var game = new GameRun().Start())
			{
				Debug.LogException(new InvalidOperationException("admin test failure"));
				Assert.True(EngineHost.RunUntil(() => Reports(game).Any(r => r.Contains("admin test failure")), 5f));
				var report = Reports(game).First(r => r.Contains("admin test failure"));
				Assert.StartsWith("sqs/report ", report);
				Assert.Contains("\"Queue\":\"" + game.Server.BaseAddress + "log\"", report);
			}
		}

		static string[] Reports(GameRun game)
		{
			lock (game.Server.Game.Reports)
				return game.Server.Game.Reports.ToArray();
		}
	}
}
