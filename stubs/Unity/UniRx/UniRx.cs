// Stand-in for UniRx (reactive extensions for Unity): subjects, reactive properties and the few operators the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	sealed class ActionDisposable : IDisposable
	{
		Action _dispose;

		public ActionDisposable(Action dispose) => _dispose = dispose;

		public void Dispose()
		{
			var d = _dispose;
			_dispose = null;
			d?.Invoke();
		}
	}

	sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> _onNext;
		readonly Action<Exception> _onError;
		readonly Action _onCompleted;
		bool _stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			_onNext = onNext;
			_onError = onError;
			_onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			if (!_stopped)
			{
				_onNext?.Invoke(value);
			}
		}

		/// <summary>An error with no handler is thrown, as UniRx does.</summary>
		public void OnError(Exception error)
		{
			if (_stopped)
			{
				return;
			}
			_stopped = true;
			if (_onError == null)
			{
				throw error;
			}
			_onError(error);
		}

		public void OnCompleted()
		{
			if (!_stopped)
			{
				_stopped = true;
				_onCompleted?.Invoke();
			}
		}
	}

	sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> _subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) => _subscribe = subscribe;

		public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer) ?? new ActionDisposable(null);
	}

	/// <summary>Hot source. A subscriber that comes after completion or an error is told of it at once.</summary>
	public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
	{
		readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
		bool _completed;
		Exception _error;

		bool Stopped => _completed || _error != null;

		public void OnNext(T value)
		{
			if (!Stopped)
			{
				Array.ForEach(_observers.ToArray(), o => o.OnNext(value));
			}
		}

		public void OnError(Exception error)
		{
			if (!Stopped)
			{
				// A null error is passed on to observers as an ArgumentNullException here; UniRx's
				// Subject throws that exception to the caller instead.
				_error = error ?? new ArgumentNullException(nameof(error));
				Array.ForEach(Release(), o => o.OnError(_error));
			}
		}

		public void OnCompleted()
		{
			if (!Stopped)
			{
				_completed = true;
				Array.ForEach(Release(), o => o.OnCompleted());
			}
		}

		IObserver<T>[] Release()
		{
			var observers = _observers.ToArray();
			_observers.Clear();
			return observers;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (_error != null)
			{
				observer.OnError(_error);
			}
			else if (_completed)
			{
				observer.OnCompleted();
			}
			else
			{
				_observers.Add(observer);
				return new ActionDisposable(() => _observers.Remove(observer));
			}
			return new ActionDisposable(null);
		}

		/// <summary>
		/// Only drops current observers in this stub; later OnNext and Subscribe calls still work,
		/// whereas a disposed UniRx Subject throws ObjectDisposedException.
		/// </summary>
		public void Dispose() => _observers.Clear();
	}

	/// <summary>Holds a value; a subscriber gets the current value first, then every change.</summary>
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		readonly Subject<T> _changes = new Subject<T>();
		T _value;

		public ReactiveProperty() { }

		public ReactiveProperty(T initialValue) => _value = initialValue;

		public T Value
		{
			get => _value;
			set
			{
				if (!EqualityComparer<T>.Default.Equals(_value, value))
				{
					_value = value;
					_changes.OnNext(value);
				}
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(_value);
			return _changes.Subscribe(observer);
		}

		public void Dispose() => _changes.OnCompleted();
	}

	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty() { }

		public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
	}

	public static class Observable
	{
		public static IObservable<T> Empty<T>() => new AnonymousObservable<T>(o =>
		{
			o.OnCompleted();
			return null;
		});

		/// <summary>
		/// Emits one array of each source's last value (default if it gave none) once every source has
		/// completed, then completes. The first error from any source is passed on and ends it.
		/// </summary>
		public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources)
		{
			var list = new List<IObservable<T>>(sources);
			return new AnonymousObservable<T[]>(observer =>
			{
				var values = new T[list.Count];
				var subscriptions = new List<IDisposable>();
				int remaining = list.Count;
				bool done = false;
				if (remaining == 0)
				{
					observer.OnNext(values);
					observer.OnCompleted();
				}
				for (int i = 0; i < list.Count && !done; i++)
				{
					int index = i;
					subscriptions.Add(list[i].Subscribe(new AnonymousObserver<T>(v => values[index] = v, e =>
					{
						if (!done)
						{
							done = true;
							observer.OnError(e);
						}
					}, () =>
					{
						if (!done && --remaining == 0)
						{
							done = true;
							observer.OnNext(values);
							observer.OnCompleted();
						}
					})));
				}
				return new ActionDisposable(() => subscriptions.ForEach(s => s.Dispose()));
			});
		}

		/// <summary>Passes on a value only after the source has been quiet for dueTime of game time (Time.time).</summary>
		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => new AnonymousObservable<T>(observer =>
		{
			T pending = default(T);
			bool hasPending = false;
			float due = 0f;
			Action tick = null;
			tick = () =>
			{
				if (hasPending && Time.time >= due)
				{
					hasPending = false;
					EngineHost.OnFrame -= tick;
					observer.OnNext(pending);
				}
			};
			var subscription = source.Subscribe(new AnonymousObserver<T>(v =>
			{
				pending = v;
				due = Time.time + (float)dueTime.TotalSeconds;
				if (!hasPending)
				{
					hasPending = true;
					EngineHost.OnFrame += tick;
				}
			}, e =>
			{
				EngineHost.OnFrame -= tick;
				hasPending = false;
				observer.OnError(e);
			}, () =>
			{
				EngineHost.OnFrame -= tick;
				if (hasPending)
				{
					hasPending = false;
					observer.OnNext(pending);
				}
				observer.OnCompleted();
			}));
			return new ActionDisposable(() =>
			{
				EngineHost.OnFrame -= tick;
				subscription.Dispose();
			});
		});

		public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => new AnonymousObservable<T>(observer =>
			source.Subscribe(new AnonymousObserver<T>(observer.OnNext, observer.OnError, () =>
			{
				onCompleted();
				observer.OnCompleted();
			})));
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
	}
}
