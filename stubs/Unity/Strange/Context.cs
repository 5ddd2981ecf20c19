// Stand-in for StrangeIoC: contexts (start-up order, core bindings, cross-context root) and ContextView.
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
	public enum ContextKeys
	{
		CONTEXT_DISPATCHER
	}

	public enum ContextEvent
	{
		START
	}

	public interface IContext
	{
		IContext Start();
		void Launch();
		void OnRemove();
		/// <summary>Mediates the view now, or once the context has mapped its bindings.</summary>
		void AddView(object view);
	}
}

namespace strange.extensions.context.impl
{
	/// <summary>
	/// Start-up: the constructor runs addCoreComponents; Start runs instantiateCoreComponents, mapBindings,
	/// postBindings and, when launching automatically, Launch. The one-argument constructor starts at once;
	/// with the bool argument the caller calls Start, which then also launches only if the argument was true.
	/// </summary>
	public class Context : IContext
	{
		/// <summary>The first context made: the root whose binder holds the cross-context bindings.</summary>
		public static IContext firstContext;

		static Context() { EngineHost.OnReset += () => firstContext = null; }

		readonly bool autoLaunch;
		bool started;
		readonly List<object> pendingViews = new List<object>();

		public Context(object view) : this(view, true, true) { }

		public Context(object view, bool autoLaunch) : this(view, autoLaunch, false) { }

		Context(object view, bool autoLaunch, bool autoStart)
		{
			if (firstContext == null)
			{
				firstContext = this;
			}
			this.autoLaunch = autoLaunch;
			addCoreComponents();
			if (autoStart)
			{
				Start();
			}
		}

		public virtual IContext Start()
		{
			instantiateCoreComponents();
			mapBindings();
			postBindings();
			started = true;
			foreach (var view in pendingViews.ToArray())
			{
				try
				{
					mediate(view);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
			pendingViews.Clear();
			if (autoLaunch)
			{
				Launch();
			}
			return this;
		}

		public virtual void Launch() { }

		public virtual void AddView(object view)
		{
			if (started)
			{
				mediate(view);
			}
			else
			{
				pendingViews.Add(view);
			}
		}

		/// <summary>Called when the ContextView is destroyed; the root context stops being the root.</summary>
		public virtual void OnRemove()
		{
			if (firstContext == this)
			{
				firstContext = null;
			}
		}

		protected virtual void addCoreComponents() { }
		protected virtual void instantiateCoreComponents() { }
		protected virtual void mapBindings() { }
		protected virtual void postBindings() { }
		protected virtual void mediate(object view) { }
	}

	public class CrossContext : Context
	{
		public ICrossContextInjectionBinder injectionBinder { get; set; } = new CrossContextInjectionBinder();

		public CrossContext(object view) : base(view) { }
		public CrossContext(object view, bool autoLaunch) : base(view, autoLaunch) { }

		/// <summary>The root context owns the shared binder; later contexts use the root's.</summary>
		protected override void addCoreComponents()
		{
			var root = firstContext as CrossContext;
			injectionBinder.CrossContextBinder = root == null || root == this
				? new CrossContextInjectionBinder()
				: root.injectionBinder.CrossContextBinder;
		}
	}

	public class MVCSContext : CrossContext
	{
		public ICommandBinder commandBinder { get; set; }
		public IMediationBinder mediationBinder { get; set; }
		public IEventDispatcher dispatcher { get; set; }

		public MVCSContext(MonoBehaviour view) : base(view) { }
		public MVCSContext(MonoBehaviour view, bool autoLaunch) : base(view, autoLaunch) { }

		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
			injectionBinder.Bind<ICrossContextInjectionBinder>().ToValue(injectionBinder);
			injectionBinder.Bind<IEventDispatcher>().To<EventDispatcher>().ToSingleton().ToName(ContextKeys.CONTEXT_DISPATCHER);
			injectionBinder.Bind<ICommandBinder>().To<CommandBinder>().ToSingleton();
			injectionBinder.Bind<IMediationBinder>().To<MediationBinder>().ToSingleton();
		}

		/// <summary>Resolves the binders bound above, so a rebinding made in addCoreComponents takes effect.</summary>
		protected override void instantiateCoreComponents()
		{
			base.instantiateCoreComponents();
			dispatcher = injectionBinder.GetInstance<IEventDispatcher>(ContextKeys.CONTEXT_DISPATCHER);
			commandBinder = injectionBinder.GetInstance<ICommandBinder>();
			mediationBinder = injectionBinder.GetInstance<IMediationBinder>();
		}

		/// <summary>Dispatches ContextEvent.START on the context dispatcher.</summary>
		public override void Launch()
		{
			dispatcher.Dispatch(ContextEvent.START);
		}

		protected override void mediate(object view)
		{
			mediationBinder.Mediate((View)view);
		}
	}

	/// <summary>The MonoBehaviour that holds a context; destroying it removes the context.</summary>
	public class ContextView : MonoBehaviour
	{
		public IContext context { get; set; }

		protected virtual void OnDestroy()
		{
			if (context != null)
			{
				context.OnRemove();
			}
		}
	}
}
