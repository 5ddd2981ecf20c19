// Runs the game in-process as the host does (server stand-in, the host's scenes, typed taps) and keeps its log.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public sealed class GameRun : IDisposable
	{
		public readonly GameServer.Server Server;
		public readonly List<string> Log = new List<string>();
		private readonly bool _ownsServer;

		/// <summary>A player with its own saved data, on the given server or a new one.</summary>
		public GameRun(GameServer.Server server = null, string dataDir = null)
		{
			EngineHost.Reset();
			_ownsServer = server == null;
			Server = server ?? new GameServer.Server();
			if (_ownsServer)
				Server.Start(0);
			Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", Server.BaseAddress.TrimEnd('/'));
			Boot.ReloadConfiguration();
			Application.platform = RuntimePlatform.Android;
			Application.persistentDataPath = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Application.logMessageReceived += (text, stack, type) => Log.Add(text);
			GameScenes.Register();
		}

		/// <summary>
		/// A guest started to the main game whose server-side player is set up before its first reply
		/// and kept for the checks.
		/// </summary>
		public static GameRun Player(Action<GameServer.Player> setUp, out GameServer.Player player, GameServer.Server server = null, string dataDir = null)
		{
			var run = new GameRun(server, dataDir);
			GameServer.Player made = null;
			run.Server.Game.NewPlayerMade = p =>
			{
				made = p;
				setUp(p);
			};
			run.Start();
			player = made;
			return run;
		}

		/// <summary>Starts the game and plays as a guest until the main game is reached.</summary>
		public GameRun Start()
		{
			EngineHost.LoadScene(0);
			// The login's play button once shown (scene 2's Facebook connect popup holds a hidden one of that name).
			if (EngineHost.RunUntil(() => EngineHost.FindTouchable("PlayButton") is GameObject play && !Input.IsHidden(play) || Logged("Total loading time"), 20f) && !Logged("Total loading time"))
				Tap("PlayButton");
			Assert.True(WaitFor("Total loading time", 30f), "the main game was not reached");
			return this;
		}

		public bool Logged(string text)
		{
			return Log.Exists(line => line.Contains(text));
		}

		public bool WaitFor(string text, float seconds)
		{
			return EngineHost.RunUntil(() => Logged(text), seconds);
		}

		/// <summary>A player's tap on the named object (the first a finger can hit, as the host's touch), delivered through the engine's input.</summary>
		public void Tap(string name)
		{
			var target = EngineHost.FindTouchable(name);
			Assert.True(target != null, "no object " + name);
			Assert.False(Input.IsHidden(target), name + " is hidden");
			Input.Tap(target);
			EngineHost.RunUntil(() => Input.Idle, 5f);
		}

		public void Dispose()
		{
			EngineHost.Reset();
			if (_ownsServer)
				Server.Stop();
		}
	}
}
