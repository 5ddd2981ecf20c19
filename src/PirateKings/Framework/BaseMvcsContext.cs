/*
 * Base for the game's StrangeIoC contexts, adding typed accessors for the binders, PascalCase
 * hooks for subclasses and disposal on removal. Each framework step override runs the base step
 * first, then the matching hook. For instantiation and binding it then dispatches a ContextEvents
 * value on the context dispatcher, so listeners know that phase is done. Types and instances
 * registered for disposal are disposed in OnRemove, after the base removal.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace PirateKings.Framework
{
	public abstract class BaseMvcsContext : MVCSContext, IStrangeBaseContext
	{
		public enum ContextEvents
		{
			CoreComponentsInstatiated,
			BindingsMapped,
			Finish
		}

		/// <summary>
		/// Deduplicated in AddToDisposablesList, so a type is disposed at most once per removal;
		/// instances are not deduplicated.
		/// </summary>
		private readonly IList<Type> _disposableTypes = new List<Type>();
		private readonly IList<IDisposable> _disposableInstances = new List<IDisposable>();

		protected BaseMvcsContext(MonoBehaviour view) : base(view) { }
		protected BaseMvcsContext(MonoBehaviour view, bool autoMapping) : base(view, autoMapping) { }

		public ICommandBinder CommandBinder
		{
			get { return commandBinder; }
		}
		public IEventDispatcher EventDispatcher
		{
			get { return injectionBinder.GetInstance<IEventDispatcher>(ContextKeys.CONTEXT_DISPATCHER); }
		}
		public IMediationBinder MediationBinder
		{
			get { return mediationBinder; }
		}

		public ICrossContextInjectionBinder InjectionBinder { get { return injectionBinder; } }
		public T GetInstance<T>()
		{
			return InjectionBinder.GetInstance<T>();
		}

		public void AddToDisposablesList<T>()
		{
			var type = typeof(T);
			if (!_disposableTypes.Contains(type))
			{
				_disposableTypes.Add(type);
			}
		}

		/// <summary>
		/// An instance bound by value is disposed itself when the context is removed.
		/// </summary>
		public void AddToDisposablesList(IDisposable instance)
		{
			_disposableInstances.Add(instance);
		}

		public override void OnRemove()
		{
			base.OnRemove();

			foreach (var type in _disposableTypes)
			{
				try
				{
					// Whatever the binder returns for the type is disposed if it is IDisposable. A
					// binding that no longer resolves throws InjectionException, which is logged
					// as a warning so the remaining types still get disposed.
					var instance = injectionBinder.GetInstance(type) as IDisposable;
					if (instance != null)
					{
						instance.Dispose();
					}
				}
				catch (InjectionException exception)
				{
					Debugger.Log(exception.ToString(), Debugger.LogLevelType.Warn);
				}
			}

			_disposableTypes.Clear();
			// Value-registered instances are disposed after the types, in registration order.
			foreach (var instance in _disposableInstances)
			{
				instance.Dispose();
			}
			_disposableInstances.Clear();
		}

		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			AddCoreComponents();
		}

		protected override void instantiateCoreComponents()
		{
			base.instantiateCoreComponents();
			InstantiateCoreComponents();

			((IDispatcher)EventDispatcher).Dispatch(ContextEvents.CoreComponentsInstatiated);
		}

		protected override void mapBindings()
		{
			base.mapBindings();
			MapBindings();

			((IDispatcher)EventDispatcher).Dispatch(ContextEvents.BindingsMapped);
		}

		protected virtual void AddCoreComponents()
		{
		}

		protected virtual void InstantiateCoreComponents()
		{
		}

		protected virtual void MapBindings()
		{
		}
	}
}
