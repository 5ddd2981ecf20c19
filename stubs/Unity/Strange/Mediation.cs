// Stand-in for StrangeIoC: views, mediators and the mediation binder.
using System;
using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.mediation.api
{
	public interface IMediationBinding
	{
		IMediationBinding To<T>();
	}

	public interface IMediationBinder
	{
		IMediationBinding Bind<T>();
		/// <summary>Injects the view, then adds, injects and registers its bound mediators.</summary>
		void Mediate(View view);
	}
}

namespace strange.extensions.mediation.impl
{
	public class MediationBinding : IMediationBinding
	{
		internal readonly List<Type> mediators = new List<Type>();

		public IMediationBinding To<T>() { return To(typeof(T)); }
		public IMediationBinding To(Type type) { mediators.Add(type); return this; }
	}

	public class MediationBinder : IMediationBinder
	{
		readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public IMediationBinding Bind<T>() { return Bind(typeof(T)); }

		public IMediationBinding Bind(Type viewType)
		{
			MediationBinding b;
			if (!bindings.TryGetValue(viewType, out b))
			{
				bindings[viewType] = b = new MediationBinding();
			}
			return b;
		}

		public void Mediate(View view)
		{
			var binder = (CrossContextInjectionBinder)injectionBinder;
			binder.Inject(view);
			MediationBinding b;
			if (!bindings.TryGetValue(view.GetType(), out b))
			{
				return;
			}
			// The mediator's [Inject] members typed as the view (or one of its base classes) get the view.
			var self = new Dictionary<Type, object>();
			for (var t = view.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				self[t] = view;
			}
			foreach (var type in b.mediators)
			{
				var mediator = (Mediator)view.gameObject.AddComponent(type);
				view.mediators.Add(mediator);
				binder.Inject(mediator, self);
				mediator.OnRegister();
			}
		}
	}

	public class Mediator : MonoBehaviour
	{
		public virtual void OnRegister() { }
		public virtual void OnRemove() { }
		public virtual void OnEnabled() { }
		public virtual void OnDisabled() { }
	}

	/// <summary>On Awake the view registers with the nearest ContextView above it that has a context; if there is
	/// none yet it tries again in Start, then falls back to the first context.</summary>
	public class View : MonoBehaviour
	{
		internal readonly List<Mediator> mediators = new List<Mediator>();

		public bool registeredWithContext { get; set; }

		protected virtual void Awake() { Register(false); }

		protected virtual void Start() { Register(true); }

		protected virtual void OnEnable()
		{
			foreach (var m in mediators.ToArray())
			{
				m.OnEnabled();
			}
		}

		protected virtual void OnDisable()
		{
			foreach (var m in mediators.ToArray())
			{
				m.OnDisabled();
			}
		}

		protected virtual void OnDestroy()
		{
			foreach (var m in mediators.ToArray())
			{
				m.OnRemove();
			}
			mediators.Clear();
		}

		void Register(bool finalTry)
		{
			if (registeredWithContext)
			{
				return;
			}
			IContext context = null;
			for (var t = transform; t != null && context == null; t = t.parent)
			{
				var cv = t.GetComponent<ContextView>();
				if (cv != null)
				{
					context = cv.context;
				}
			}
			context = context ?? (finalTry ? Context.firstContext : null);
			if (context != null)
			{
				registeredWithContext = true;
				context.AddView(this);
				// Registered in Start: this view's OnEnable came before its mediators, so they hear of it now.
				if (finalTry && isActiveAndEnabled)
				{
					foreach (var m in mediators.ToArray())
					{
						m.OnEnabled();
					}
				}
			}
		}
	}
}
