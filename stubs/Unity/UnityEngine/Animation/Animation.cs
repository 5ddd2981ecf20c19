// Stand-in for the Unity engine (UnityEngine): legacy Animation and Mecanim Animator. Nothing is animated; clip times run
// on the game clock, and an Animator hands out live StateMachineBehaviours and tells them when a state is entered or left.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.Director;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// Clips have no content here; the host may set a real length and add the events a clip asset carries.
		public float length { get; set; } = 1f;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) => events.Add(evt);
	}

	// A clip's event: when a playing state's time reaches it, its function is sent to the animated object.
	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class AnimationState
	{
		float _startTime, _startedAt;

		internal AnimationState(AnimationClip clip) { this.clip = clip; }

		public AnimationClip clip { get; }
		public float length => clip.length;
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public bool enabled { get; set; }
		internal bool playing;

		// The time runs on from where play started at the state's speed.
		public float time
		{
			get => playing && enabled ? _startTime + (Time.time - _startedAt) * speed : _startTime;
			set { _startTime = value; _startedAt = Time.time; }
		}

		internal bool IsRunning
		{
			get
			{
				if (!playing || !enabled)
					return false;
				float t = time;
				return speed >= 0f ? t < length : t > 0f;
			}
		}

		internal void Start()
		{
			float t = time;
			if (speed >= 0f ? t >= length : t <= 0f)
				t = speed >= 0f ? 0f : length;
			time = t;
			playing = enabled = true;
		}

		internal void Stop()
		{
			playing = enabled = false;
			time = 0f;
		}

		// A clip that has played to its end has stopped, so a rewind does not start it again.
		internal void Rewind()
		{
			if (!IsRunning)
				playing = false;
			time = 0f;
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		AnimationClip _clip;

		public AnimationClip clip
		{
			get => _clip ??= new AnimationClip { name = "Default" };
			set => _clip = value;
		}

		// A state that was never set up gets a clip of the default length.
		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out var state))
					_states[name] = state = new AnimationState(name == clip.name ? clip : new AnimationClip { name = name });
				return state;
			}
		}

		public bool isPlaying => _states.Values.Any(s => s.IsRunning);
		public bool IsPlaying(string name) => _states.TryGetValue(name, out var s) && s.IsRunning;

		public bool Play() => Play(clip.name);

		public bool Play(string animation)
		{
			var state = this[animation];
			foreach (var other in _states.Values)
				if (other != state && other.layer == state.layer)
					other.Stop();
			state.Start();
			if (state.clip.events.Count > 0)
				ClipEvents.Watch(this, state);
			return true;
		}

		public void Stop()
		{
			foreach (var s in _states.Values)
				s.Stop();
		}

		public void Stop(string name) => this[name].Stop();

		public void Rewind()
		{
			foreach (var s in _states.Values)
				s.Rewind();
		}

		public void Rewind(string name) => this[name].Rewind();
	}

	// Fires the events of legacy clips that are playing, once each per play, in time order (a reversed
	// clip meets them from its end).
	static class ClipEvents
	{
		sealed class Watched
		{
			public Animation animation;
			public AnimationState state;
			public int next;
		}

		static readonly List<Watched> _watched = new List<Watched>();

		static ClipEvents()
		{
			EngineHost.OnFrame += Step;
			EngineHost.OnReset += _watched.Clear;
		}

		public static void Watch(Animation animation, AnimationState state)
		{
			_watched.RemoveAll(w => w.state == state);
			state.clip.events.Sort((a, b) => a.time.CompareTo(b.time));
			_watched.Add(new Watched { animation = animation, state = state });
		}

		static void Step()
		{
			foreach (var w in _watched.ToArray())
			{
				var events = w.state.clip.events;
				bool reversed = w.state.speed < 0f;
				while (w.animation != null && w.state.playing && w.next < events.Count
					&& (reversed ? events[events.Count - 1 - w.next].time >= w.state.time : events[w.next].time <= w.state.time))
				{
					var evt = events[reversed ? events.Count - 1 - w.next++ : w.next++];
					w.animation.gameObject.SendMessage(evt.functionName, SendMessageOptions.DontRequireReceiver);
				}
				if (w.animation == null || !w.state.playing || w.next >= events.Count)
					_watched.Remove(w);
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float startedAt, startNormalized, speed;

		public float length { get; internal set; }
		public float normalizedTime => name == null ? 0f : startNormalized + (Time.time - startedAt) * speed / Math.Max(length, 1e-4f);
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
	}

	// Stand-in rule: every Play(name) and SetTrigger(name) enters a state of that name, leaving the current
	// one first. Every behaviour asked for hears every state's enter and exit.
	public class Animator : Behaviour
	{
		// The length every state reports; the host may change it.
		public static float defaultStateLength = 1f;

		// Run-time state: an instantiated copy starts with its own behaviours and no state.
		[NonSerialized] readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
		[NonSerialized] readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		[NonSerialized] readonly HashSet<string> _triggers = new HashSet<string>();
		[NonSerialized] AnimatorStateInfo _state;

		public float speed { get; set; } = 1f;

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			var found = _behaviours.OfType<T>().FirstOrDefault();
			if (found == null)
				_behaviours.Add(found = ScriptableObject.CreateInstance<T>());
			return found;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			GetBehaviour<T>();
			return _behaviours.OfType<T>().ToArray();
		}

		public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;
		public void SetBool(string name, bool value) => _bools[name] = value;
		public void ResetTrigger(string name) => _triggers.Remove(name);

		public void SetTrigger(string name)
		{
			_triggers.Add(name);
			EnterState(name, 0, 0f);
		}

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) => EnterState(stateName, Math.Max(layer, 0), float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);

		public void Stop() => speed = 0f;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var info = _state;
			info.speed = speed;
			if (info.name == null)
				info.length = defaultStateLength;
			return info;
		}

		// Leaves the current state (its exit is raised) without entering another.
		public void ExitState()
		{
			var left = GetCurrentAnimatorStateInfo(0);
			_state = default;
			if (left.name != null)
				foreach (var b in _behaviours.ToArray())
				{
					b.OnStateExit(this, left, 0);
					b.OnStateExit(this, left, 0, default);
				}
		}

		void EnterState(string name, int layer, float normalizedTime)
		{
			ExitState();
			_state = new AnimatorStateInfo { name = name, startedAt = Time.time, startNormalized = normalizedTime, length = defaultStateLength };
			var entered = GetCurrentAnimatorStateInfo(layer);
			foreach (var b in _behaviours.ToArray())
			{
				b.OnStateEnter(this, entered, layer);
				b.OnStateEnter(this, entered, layer, default);
			}
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			return so;
		}
	}
}

namespace UnityEngine.Experimental.Director
{
	public struct AnimatorControllerPlayable
	{
	}
}
