// The start: runs the game with its server stand-in and plays typed lines from standard input (touch NAME, hold NAME SECONDS, swipe left|right|up|down, key KEYCODE, type NAME TEXT, wait SECONDS, quit).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	// Settings (environment): GAME_SERVER_ADDRESS, when set, is an already running server (e.g. another
	// player's host or `dotnet run --project stubs/GameServer`), so two players share one server; otherwise
	// a server stand-in starts in-process on a free loopback port. GAME_DATA_DIR is the player's saved
	// data folder (default .gamedata); the in-process server keeps its players in server-state.json there,
	// so a second run logs in as the same player.
	public static void Main()
	{
		Application.platform = RuntimePlatform.Android;
		Application.persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? ".gamedata");
		GameServer.Server server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS")))
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			server = new GameServer.Server();
			server.Start(0, null, Path.Combine(Application.persistentDataPath, "server-state.json"));
			Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", server.BaseAddress.TrimEnd('/'));
		}
		GameScenes.Register();
		EngineHost.LoadScene(0);

		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		// Frames keep running; a line is taken between frames once the previous tap has been delivered.
		while (!EngineHost.QuitRequested)
		{
			EngineHost.RunUntil(() => EngineHost.QuitRequested || Input.Idle && (lines.Count > 0 || lines.IsCompleted), 0.5f);
			if (EngineHost.QuitRequested || !Input.Idle)
				continue;
			if (lines.TryTake(out var text))
				Handle(text.Trim());
			else if (lines.IsCompleted)
			{
				EngineHost.RunFor(2f);
				break;
			}
		}
		EngineHost.SendToAll("OnApplicationQuit");
		server?.Stop();
	}

	static void Handle(string line)
	{
		var space = line.IndexOf(' ');
		var verb = space < 0 ? line : line.Substring(0, space);
		var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (verb)
		{
			case "touch":
				var target = EngineHost.FindTouchable(arg);
				if (target == null)
					Debug.Log("touch: no object " + arg);
				else if (Input.IsHidden(target))
					Debug.Log("touch: " + arg + " is hidden");
				else
					Input.Tap(target);
				break;
			case "hold":
				var last = arg.LastIndexOf(' ');
				var held = last < 0 ? null : EngineHost.FindByName(arg.Substring(0, last));
				if (held == null || !float.TryParse(arg.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var holdSeconds))
					Debug.Log("hold: no object or seconds in " + arg + " (hold NAME SECONDS)");
				else
					Input.Hold(held, holdSeconds);
				break;
			case "swipe":
				// A finger across the screen from the side it leaves: a press and, the next frame, a release 60% of the screen away.
				var ends = arg switch
				{
					"left" => (0.8f, 0.5f, 0.2f, 0.5f),
					"right" => (0.2f, 0.5f, 0.8f, 0.5f),
					"up" => (0.5f, 0.2f, 0.5f, 0.8f),
					"down" => (0.5f, 0.8f, 0.5f, 0.2f),
					_ => default
				};
				if (ends == default)
					Debug.Log("swipe: no direction " + arg + " (swipe left|right|up|down)");
				else
					Input.Swipe(new Vector3(ends.Item1 * Screen.width, ends.Item2 * Screen.height), new Vector3(ends.Item3 * Screen.width, ends.Item4 * Screen.height));
				break;
			case "key":
				if (Enum.TryParse(arg, out KeyCode key))
					Input.PressKey(key);
				else
					Debug.Log("key: no key " + arg);
				break;
			case "type":
				// A player's typing into an input field: `type NAME TEXT`.
				var words = arg.Split(' ', 2);
				var field = EngineHost.FindByName(words[0])?.GetComponent<UnityEngine.UI.InputField>();
				if (field == null)
					Debug.Log("type: no input field " + words[0]);
				else
					field.text = words.Length > 1 ? words[1] : "";
				break;
			case "wait":
				if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
					EngineHost.RunFor(seconds);
				else
					Debug.Log("wait: not a number of seconds: " + arg);
				break;
			case "quit":
				EngineHost.QuitRequested = true;
				break;
			case "":
				break;
			default:
				Debug.Log("unknown command: " + line + " (touch NAME, hold NAME SECONDS, swipe left|right|up|down, key KEYCODE, type NAME TEXT, wait SECONDS, quit)");
				break;
		}
	}
}
