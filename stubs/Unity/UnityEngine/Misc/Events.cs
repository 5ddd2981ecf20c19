// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction (listeners invoked in order).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase<TAction> where TAction : Delegate
	{
		// Listeners added at run time are not copied by Instantiate, as in Unity.
		[NonSerialized] protected readonly List<TAction> _listeners = new List<TAction>();

		public void AddListener(TAction call) => _listeners.Add(call);
		public void RemoveListener(TAction call) => _listeners.Remove(call);
	}

	[Serializable]
	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke()
		{
			foreach (var call in _listeners.ToArray())
				call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 arg0)
		{
			foreach (var call in _listeners.ToArray())
				call(arg0);
		}
	}
}
