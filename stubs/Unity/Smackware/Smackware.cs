// Stand-in for Smackware.Promises and Smackware.TWeener: a promise and a position tween on the engine's frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Smackware.Promises
{
	/// <summary>Resolves once, to success or failure; handlers added after that run at once.</summary>
	public class Promise
	{
		enum State { Pending, Succeeded, Failed }

		State _state;
		readonly List<KeyValuePair<State, Action>> _handlers = new List<KeyValuePair<State, Action>>();

		public void Succeed() => Resolve(State.Succeeded);
		public void Fail() => Resolve(State.Failed);
		public Promise WhenSuccess(Action handler) => Add(State.Succeeded, handler);
		public Promise WhenFail(Action handler) => Add(State.Failed, handler);
		/// <summary>Runs on success or failure.</summary>
		public Promise WhenAnyResult(Action handler) => Add(State.Pending, handler);

		Promise Add(State on, Action handler)
		{
			if (_state == State.Pending)
			{
				_handlers.Add(new KeyValuePair<State, Action>(on, handler));
			}
			else if (on == State.Pending || on == _state)
			{
				handler();
			}
			return this;
		}

		void Resolve(State state)
		{
			if (_state != State.Pending)
			{
				return;
			}
			_state = state;
			foreach (var h in _handlers.ToArray())
			{
				if (h.Key == State.Pending || h.Key == state)
				{
					h.Value();
				}
			}
			_handlers.Clear();
		}
	}
}

namespace Smackware.TWeener
{
	using Smackware.Promises;

	/// <summary>Moves its object's position from From to To over Duration seconds of game time.</summary>
	public class Vector3Tween : MonoBehaviour
	{
		public float Duration = 1f;
		public bool UseLocalPosition;

		public Vector3 From { get; set; }
		public Vector3 To { get; set; }

		Action _tick;
		float _elapsed;

		public Promise Play()
		{
			Stop();
			var promise = new Promise();
			_elapsed = 0f;
			Apply(From);
			_tick = () =>
			{
				if (this == null)
				{
					Stop();
					promise.Fail();
					return;
				}
				_elapsed += Time.deltaTime;
				float t = Duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / Duration);
				Apply(Vector3.Lerp(From, To, t));
				if (t >= 1f)
				{
					Stop();
					promise.Succeed();
				}
			};
			EngineHost.OnFrame += _tick;
			return promise;
		}

		void Stop()
		{
			if (_tick != null)
			{
				EngineHost.OnFrame -= _tick;
				_tick = null;
			}
		}

		void Apply(Vector3 value)
		{
			if (UseLocalPosition)
			{
				transform.localPosition = value;
			}
			else
			{
				transform.position = value;
			}
		}
	}
}
