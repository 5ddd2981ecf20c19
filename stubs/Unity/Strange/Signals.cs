// Stand-in for StrangeIoC: signals (typed events that can also trigger bound commands).
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
	/// <summary>Listener lists shared by the typed signals; the command hook gets every dispatch's payload.</summary>
	public abstract class BaseSignal
	{
		readonly List<Delegate> listeners = new List<Delegate>();
		internal event Action<object[]> CommandHook;

		internal abstract Type[] GetTypes();

		protected void Add(Delegate d)
		{
			if (d != null && !listeners.Contains(d))
			{
				listeners.Add(d);
			}
		}

		protected void Remove(Delegate d) { listeners.Remove(d); }

		protected void Fire(object[] args, Action<Delegate> call)
		{
			foreach (var d in listeners.ToArray())
			{
				call(d);
			}
			CommandHook?.Invoke(args);
		}
	}

	public class Signal : BaseSignal
	{
		internal override Type[] GetTypes() { return Type.EmptyTypes; }
		/// <summary>
		/// There is no AddOnce in this stub; StrangeIoC signals also take one-shot listeners that
		/// are dropped after their first dispatch.
		/// </summary>
		public void AddListener(Action callback) { Add(callback); }
		public void RemoveListener(Action callback) { Remove(callback); }
		public void Dispatch() { Fire(new object[0], d => ((Action)d)()); }
	}

	public class Signal<T> : BaseSignal
	{
		internal override Type[] GetTypes() { return new[] { typeof(T) }; }
		public void AddListener(Action<T> callback) { Add(callback); }
		public void RemoveListener(Action<T> callback) { Remove(callback); }
		public void Dispatch(T a) { Fire(new object[] { a }, d => ((Action<T>)d)(a)); }
	}

	public class Signal<T, U, V> : BaseSignal
	{
		internal override Type[] GetTypes() { return new[] { typeof(T), typeof(U), typeof(V) }; }
		public void AddListener(Action<T, U, V> callback) { Add(callback); }
		public void RemoveListener(Action<T, U, V> callback) { Remove(callback); }
		public void Dispatch(T a, U b, V c) { Fire(new object[] { a, b, c }, d => ((Action<T, U, V>)d)(a, b, c)); }
	}
}
