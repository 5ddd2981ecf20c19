// The start (job 1): from scene 0 through the login to the main game.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class StartTests
	{
		[Fact]
		public void GuestReachesTheMainGameWithTheServersPlayer()
		{
			// Start brings the game up to the main game, and disposing the run ends it at the end
			// of the block.
			using (var game = new GameRun().Start())
			{
				Assert.True(game.Logged("Spin bar: 50/50 spins"));
				Assert.NotNull(LoginResponseContainer.LoginResponse);
				Assert.Equal(50, LoginResponseContainer.LoginResponse.PlayerState.Spins);
			}
		}

		// The host's second run: the same saved data and a server restarted from its state file.
		[Fact]
		public void SecondStartWithTheSameSavedDataLogsInAsTheSamePlayer()
		{
			// A unique temporary folder holds both the game's saved data and the server's state
			// file, so neither run sees data left over from other tests.
			var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var state = Path.Combine(dir, "server-state.json");
			string key, publicId;
			var server = new GameServer.Server();
			server.Start(0, null, state);
			// The hook changes every player the server creates; 123400 cash and 42 spins are the
			// values the second start must bring back from the state file.
			server.Game.NewPlayerMade = p => { p.Cash = 123400; p.Spins = 42; };
			using (var game = new GameRun(server, dir).Start())
			{
				// On the first start the login controls popup is shown; the key and public id are
				// kept for comparison.
				Assert.True(game.Logged("Template popup opened: LoginControls"));
				key = LoginResponseContainer.LoginResponse.Key;
				publicId = LoginResponseContainer.LoginResponse.ProfileID;
			}
			server.Stop();
			// A new server loaded from the same state file stands in for a restart; it must
			// recognise the saved player, so no login popup appears and the session number goes up
			// to 2.
			server = new GameServer.Server();
			server.Start(0, null, state);
			try
			{
				using (var game = new GameRun(server, dir).Start())
				{
					Assert.False(game.Logged("Template popup opened: LoginControls"));
					Assert.Equal(key, LoginResponseContainer.LoginResponse.Key);
					Assert.Equal(publicId, LoginResponseContainer.LoginResponse.ProfileID);
					Assert.Equal(2, LoginResponseContainer.LoginResponse.SessionNumber);
					Assert.Equal(123400, LoginResponseContainer.LoginResponse.PlayerState.Cash);
					Assert.True(game.Logged("Spin bar: 42/50 spins"));
				}
			}
			finally
			{
				server.Stop();
			}
		}

		// A server that needs a newer client answers the login with OldGameClient: the game opens its update popup and stays in scene 1.
		[Fact]
		public void OldGameClientAtLoginOpensTheUpdatePopup()
		{
			var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
			// MinGameVersion is raised in a copy of data.json written to a temporary file, which
			// the server loads through the second argument of Start.
			data["MinGameVersion"] = 10000;
			var dataPath = Path.GetTempFileName();
			File.WriteAllText(dataPath, data.ToString());
			var server = new GameServer.Server();
			server.Start(0, dataPath);
			try
			{
				// The run is not started with Start, because that expects the login to succeed;
				// the scene is loaded and PlayButton tapped by hand instead.
				using (var game = new GameRun(server))
				{
					EngineHost.LoadScene(0);
					Assert.True(EngineHost.RunUntil(() => EngineHost.FindByName("PlayButton") != null, 20f));
					game.Tap("PlayButton");
					Assert.True(game.WaitFor("Template popup opened: UpdateClient", 20f));
					Assert.Equal(ErrorCodeType.OldGameClient, LoginResponseContainer.LoginResponse.ErrorCode);
					// After three more seconds the game must still be in scene 1, so the failed
					// login never moves it on.
					EngineHost.RunFor(3f);
					Assert.Equal(1, Application.loadedLevel);
					Assert.NotNull(EngineHost.FindByName("OkButton"));
				}
			}
			finally
			{
				server.Stop();
			}
		}
	}
}
