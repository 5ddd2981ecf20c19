// Stand-in for the Unity engine (UnityEngine): the player loop (lifecycle, coroutines, Invoke, Destroy, scenes) and Time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_Method;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_StepFrame;
		internal bool m_Done;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// The value is only stored, because this loop never runs a FixedUpdate step, unlike
		/// Unity's player loop.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// Measured from the last ResetClock, so it restarts at zero after every Reset, whereas
		/// Unity counts from the start of the game.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.RealNow; } }
	}

	internal static class Engine
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Name;
			public float Time;
			public float Repeat;
		}

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_Starts = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<float, Object>> s_Timers = new List<KeyValuePair<float, Object>>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		internal static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
		static readonly ConcurrentDictionary<(Type, string, bool), MethodInfo> s_Methods = new ConcurrentDictionary<(Type, string, bool), MethodInfo>();
		internal static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
		internal static int PendingScene = -1;
		internal static AsyncOperation PendingSceneOp;
		internal static int Deferred;
		internal static int BuildingAsset;
		internal static bool InFrame;
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_ClockStart;
		static double s_LastReal;

		internal static float RealNow { get { return (float)(s_Clock.Elapsed.TotalSeconds - s_ClockStart); } }

		internal static void ResetClock()
		{
			s_ClockStart = s_Clock.Elapsed.TotalSeconds;
			s_LastReal = 0;
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
		}

		// ---- registration and activation ----

		internal static void Register(GameObject go)
		{
			if (!go.m_IsAsset)
			{
				Objects.Add(go);
			}
		}

		internal static void Added(Component c)
		{
			var go = c.m_GameObject;
			if (c is MonoBehaviour mb && !go.m_IsAsset)
			{
				Behaviours.Add(mb);
				if (Deferred == 0 && go.activeInHierarchy)
				{
					Wake(mb);
				}
			}
		}

		// Awake (once) and OnEnable for a behaviour whose object is active; idempotent.
		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				return;
			}
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake", null, false);
			}
			if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_OnEnabled = true;
				Call(mb, "OnEnable", null, false);
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_Starts.Add(mb);
				}
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.m_OnEnabled)
			{
				mb.m_OnEnabled = false;
				Call(mb, "OnDisable", null, false);
			}
		}

		internal static void WakeTree(GameObject go)
		{
			if (Deferred > 0 || !go.activeInHierarchy)
			{
				return;
			}
			foreach (var c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					Wake(mb);
				}
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
			{
				WakeTree(child.m_GameObject);
			}
		}

		static void SleepTree(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					Sleep(mb);
					StopCoroutines(mb, co => true);
				}
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
			{
				SleepTree(child.m_GameObject);
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.m_IsAsset)
			{
				return;
			}
			if (nowActive)
			{
				WakeTree(go);
			}
			else
			{
				SleepTree(go);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && mb.m_GameObject != null && !mb.m_GameObject.m_IsAsset && Deferred == 0)
			{
				if (mb.m_Enabled)
				{
					Wake(mb);
				}
				else
				{
					Sleep(mb);
				}
			}
		}

		// ---- messages by name ----

		// The most derived method of that name with at most one parameter; with several, the one taking an argument if wanted.
		internal static MethodInfo FindMethod(Type type, string name, bool wantArg)
		{
			return s_Methods.GetOrAdd((type, name, wantArg), key =>
			{
				for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo found = null;
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var n = m.GetParameters().Length;
						if (m.Name == key.Item2 && n <= 1 && !m.IsGenericMethodDefinition && (found == null || n == (key.Item3 ? 1 : 0)))
						{
							found = m;
						}
					}
					if (found != null)
					{
						return found;
					}
				}
				return null;
			});
		}

		// Calls a message method by name; exceptions are logged as Unity does. Returns false if there is no such method.
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool wantArg)
		{
			var m = FindMethod(mb.GetType(), name, wantArg);
			if (m == null)
			{
				return false;
			}
			try
			{
				var ps = m.GetParameters();
				var result = m.Invoke(mb, ps.Length == 1 ? new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) } : null);
				// Any message that returns an IEnumerator is run as a coroutine here, Awake and
				// Update included, while Unity does this only for some messages such as Start.
				if (result is IEnumerator routine && mb.m_GameObject.activeInHierarchy)
				{
					StartCoroutine(mb, routine, null);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
			return true;
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (var mb in Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
				{
					Call(mb, message, arg, arg != null);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null)
			{
				return null;
			}
			if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = mb, m_Method = method };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.m_StepFrame = Time.frameCount;
			while (!co.m_Done)
			{
				var top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done)
				{
					return;
				}
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
					{
						Finish(co);
					}
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = y;
				if (y is WaitForSeconds w)
				{
					co.m_WaitUntil = Time.time + w.m_Seconds;
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
			s_Coroutines.Remove(co);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.m_Wait)
			{
				case null:
					return true;
				case WaitForSeconds _:
					return Time.time >= co.m_WaitUntil;
				case WaitForEndOfFrame _:
					return false;
				case Coroutine other:
					return other.m_Done;
				case AsyncOperation op:
					return op.isDone;
				case WWW www:
					return www.isDone;
				default:
					var p = co.m_Wait.GetType().GetProperty("keepWaiting");
					return p == null || !(bool)p.GetValue(co.m_Wait);
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Owner == (object)mb && match(co))
				{
					Finish(co);
				}
			}
		}

		static bool Alive(Coroutine co)
		{
			var mb = co.m_Owner;
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Finish(co);
				return false;
			}
			return !co.m_Done;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { Owner = mb, Name = name, Time = Time.time + delay, Repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			s_Invokes.RemoveAll(e => e.Owner == (object)mb && (name == null || e.Name == name));
		}

		// ---- Destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (Object.Dead(obj))
			{
				return;
			}
			if (t > 0f)
			{
				s_Timers.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
			}
			else if (!s_DestroyQueue.Contains(obj))
			{
				s_DestroyQueue.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.Dead(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
				{
					SleepTree(go);
				}
				var all = go.GetComponentsInChildren<Component>(true);
				foreach (var c in all)
				{
					if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
					{
						Call(mb, "OnDestroy", null, false);
					}
				}
				if (go.m_Transform.m_Parent != null)
				{
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
					go.m_Transform.m_Parent = null;
				}
				foreach (var c in all)
				{
					Kill(c);
				}
				return;
			}
			if (obj is Component comp)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				if (comp is MonoBehaviour mb)
				{
					Sleep(mb);
					if (mb.m_Awoken)
					{
						Call(mb, "OnDestroy", null, false);
					}
				}
				comp.m_GameObject.m_Components.Remove(comp);
				Kill(comp);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void Kill(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb)
			{
				Behaviours.Remove(mb);
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
			}
			else if (c is Transform t)
			{
				t.m_GameObject.m_Destroyed = true;
				Objects.Remove(t.m_GameObject);
			}
		}

		// ---- queries ----

		internal static List<Object> FindObjects(Type type, bool firstOnly)
		{
			var r = new List<Object>();
			foreach (var go in Objects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					r.Add(go);
				}
				foreach (var c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
					{
						r.Add(c);
					}
				}
				if (firstOnly && r.Count > 0)
				{
					break;
				}
			}
			return r;
		}

		internal static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				var slash = path.IndexOf('/');
				foreach (var go in Objects)
				{
					if (go.m_Transform.m_Parent == null && go.m_Name == path.Substring(0, slash))
					{
						var t = go.m_Transform.Find(path.Substring(slash + 1));
						if (t != null && t.m_GameObject.activeInHierarchy)
						{
							return t.m_GameObject;
						}
					}
				}
				return null;
			}
			return Objects.Find(go => go.m_Name == name && go.activeInHierarchy);
		}

		// ---- frame ----

		internal static System.Threading.Thread MainThread;

		internal static void RunFrame()
		{
			MainThread = System.Threading.Thread.CurrentThread;
			InFrame = true;
			try
			{
				var now = (double)RealNow;
				var dt = (float)Math.Max(0, now - s_LastReal);
				s_LastReal = now;
				Time.frameCount++;
				Time.unscaledDeltaTime = dt;
				Time.unscaledTime = (float)now;
				// No upper limit is applied to the step, unlike Unity, which caps deltaTime at
				// Time.maximumDeltaTime after a long pause.
				Time.deltaTime = dt * Time.timeScale;
				Time.time += Time.deltaTime;

				while (Posted.TryDequeue(out var action))
				{
					Guard(action);
				}
				EngineHost.RaiseFrame();

				while (s_Starts.Count > 0)
				{
					var starts = s_Starts.ToArray();
					s_Starts.Clear();
					foreach (var mb in starts)
					{
						mb.m_StartQueued = false;
						if (!mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
						{
							mb.m_Started = true;
							Call(mb, "Start", null, false);
						}
					}
				}

				foreach (var mb in Behaviours.ToArray())
				{
					if (mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					{
						Call(mb, "Update", null, false);
					}
				}

				foreach (var co in s_Coroutines.ToArray())
				{
					if (co.m_StepFrame < Time.frameCount && Alive(co) && !(co.m_Wait is WaitForEndOfFrame) && Ready(co))
					{
						Step(co);
					}
				}

				foreach (var e in s_Invokes.ToArray())
				{
					if (Time.time < e.Time || !s_Invokes.Contains(e))
					{
						continue;
					}
					if (e.Owner.m_Destroyed)
					{
						s_Invokes.Remove(e);
						continue;
					}
					if (e.Repeat > 0f)
					{
						e.Time += e.Repeat;
					}
					else
					{
						s_Invokes.Remove(e);
					}
					if (!Call(e.Owner, e.Name, null, false))
					{
						Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
					}
				}

				foreach (var mb in Behaviours.ToArray())
				{
					if (mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					{
						Call(mb, "LateUpdate", null, false);
					}
				}

				foreach (var co in s_Coroutines.ToArray())
				{
					if (co.m_Wait is WaitForEndOfFrame && Alive(co))
					{
						Step(co);
					}
				}

				for (var i = s_Timers.Count - 1; i >= 0; i--)
				{
					if (Time.time >= s_Timers[i].Key)
					{
						Destroy(s_Timers[i].Value, 0f);
						s_Timers.RemoveAt(i);
					}
				}
				FlushDestroys();

				if (PendingScene >= 0)
				{
					DoLoadScene();
				}
			}
			finally
			{
				InFrame = false;
			}
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void FlushDestroys()
		{
			while (s_DestroyQueue.Count > 0)
			{
				var items = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (var o in items)
				{
					DestroyNow(o);
				}
			}
		}

		// ---- scenes ----

		// Loads at the end of the current (or next) frame; the host's request outside a frame loads at once.
		internal static AsyncOperation RequestScene(int index, bool host = false)
		{
			PendingScene = index;
			PendingSceneOp = new AsyncOperation();
			var op = PendingSceneOp;
			if (host && !InFrame && Deferred == 0)
			{
				DoLoadScene();
			}
			return op;
		}

		static void DoLoadScene()
		{
			var index = PendingScene;
			var op = PendingSceneOp;
			PendingScene = -1;
			PendingSceneOp = null;
			// The current scene is torn down before the index is looked up. An unregistered index
			// therefore leaves an empty scene, while Unity refuses such a load and keeps the
			// current scene.
			foreach (var go in Objects.ToArray())
			{
				if (go.m_Transform.m_Parent == null && !go.m_KeepOnLoad)
				{
					DestroyNow(go);
				}
			}
			s_DestroyQueue.RemoveAll(o => Object.Dead(o));
			Application.loadedLevel = index;
			Action build;
			if (!Scenes.TryGetValue(index, out build))
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded: not registered.");
			}
			else
			{
				Build(build);
			}
			op?.Complete();
		}

		// Runs a building action with lifecycle deferred, then wakes the scene as a loaded scene would.
		internal static void Build(Action build)
		{
			var before = new HashSet<GameObject>(Objects);
			Deferred++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Deferred--;
			}
			if (Deferred == 0)
			{
				foreach (var go in Objects.ToArray())
				{
					if (!before.Contains(go))
					{
						WakeTree(go);
					}
				}
			}
		}

		internal static void Reset()
		{
			foreach (var go in Objects.ToArray())
			{
				if (go.m_Transform.m_Parent == null)
				{
					try
					{
						DestroyNow(go);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			Objects.Clear();
			Behaviours.Clear();
			s_Starts.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Timers.Clear();
			s_DestroyQueue.Clear();
			while (Posted.TryDequeue(out _))
			{
			}
			Scenes.Clear();
			Resources.Clear();
			PendingScene = -1;
			PendingSceneOp = null;
			Deferred = 0;
			BuildingAsset = 0;
			MainThread = null;
			ResetClock();
		}
	}
}
