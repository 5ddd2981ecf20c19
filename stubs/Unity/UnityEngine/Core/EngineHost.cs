// Stand-in for the Unity engine (UnityEngine): the host-facing driver that plays the engine's part (not a Unity type).
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Raised at the start of every frame, after posted actions ran and before Start/Update.
		public static event Action OnFrame;

		// Raised by Reset, so other stand-ins can clear their own state.
		public static event Action OnReset;

		public static bool QuitRequested { get; set; }

		// Registers what building scene `index` creates; run with lifecycle deferred, then Awake/OnEnable as a loaded scene.
		public static void RegisterScene(int index, Action build) { Engine.Scenes[index] = build; }

		// What Resources.Load(path) returns (also prefabs and asset bundle assets, by name).
		public static void RegisterResource(string path, Object asset) { Engine.Resources[path] = asset; }

		// Builds an inactive-in-scene prefab (no lifecycle calls, not found by Find) and registers it by path.
		public static GameObject CreatePrefab(string path, Action<GameObject> build)
		{
			Engine.BuildingAsset++;
			try
			{
				var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build?.Invoke(go);
				RegisterResource(path, go);
				return go;
			}
			finally
			{
				Engine.BuildingAsset--;
			}
		}

		// Builds scene objects with lifecycle deferred (so the caller can wire fields), then wakes them.
		public static void Build(Action build) { Engine.Build(build); }

		// Same path as SceneManager.LoadScene, but outside a frame it loads at once.
		public static void LoadScene(int index) { Engine.RequestScene(index, true); }

		public static void RunFrame() { Engine.RunFrame(); }

		// Runs frames at about 60 per second on the real clock for that long.
		public static void RunFor(float seconds)
		{
			RunUntil(() => false, seconds);
		}

		// Runs frames until the condition holds (checked before each frame) or the timeout passes.
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			var clock = Stopwatch.StartNew();
			while (true)
			{
				if (condition())
				{
					return true;
				}
				if (clock.Elapsed.TotalSeconds >= timeoutSeconds)
				{
					return false;
				}
				var frameStart = clock.Elapsed.TotalSeconds;
				Engine.RunFrame();
				var left = 1.0 / 60 - (clock.Elapsed.TotalSeconds - frameStart);
				if (left > 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(left));
				}
			}
		}

		// Queues work from any thread to run on the main thread at the start of the next frame.
		public static void Post(Action action) { Engine.Posted.Enqueue(action); }

		// Sends a message (e.g. OnApplicationPause with true/false, OnApplicationQuit) to every active behaviour.
		public static void SendToAll(string message, object arg = null) { Engine.SendToAll(message, arg); }

		// First live scene object with this name, active or not.
		public static GameObject FindByName(string name) { return Engine.Objects.Find(go => go.m_Name == name); }

		// The object of this name a finger can hit: the first shown one whose UI Button, where it has one, is
		// interactable; else the first shown, else the first of that name (a list's rows share their buttons' names).
		public static GameObject FindTouchable(string name)
		{
			var shown = Engine.Objects.FindAll(go => go.m_Name == name && !Input.IsHidden(go));
			return shown.Find(go => go.GetComponent<UI.Button>()?.IsInteractable() != false) ?? shown.Find(go => true) ?? FindByName(name);
		}

		// Destroys everything and clears all engine state (scenes, resources, clock, prefs cache, log callbacks).
		public static void Reset()
		{
			Engine.Reset();
			QuitRequested = false;
			Application.ResetState();
			PlayerPrefs.s_Values = null;
			OnReset?.Invoke();
		}

		internal static void RaiseFrame()
		{
			foreach (var d in OnFrame?.GetInvocationList() ?? new Delegate[0])
			{
				try
				{
					((Action)d)();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
