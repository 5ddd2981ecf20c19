// Stand-in for StrangeIoC: injection attributes and the (cross-context) injection binder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;

/// <summary>Marks a property or field to fill from the binder; a name picks a named binding.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
	public InjectAttribute() { }
	public object name { get; set; }
}

/// <summary>Runs after construction and injection.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute { }

/// <summary>Picks the constructor the injector uses.</summary>
[AttributeUsage(AttributeTargets.Constructor)]
public class ConstructAttribute : Attribute { }

namespace strange.extensions.injector.api
{
	public interface IInjectionBinding
	{
		IInjectionBinding To<T>();
		IInjectionBinding ToValue(object value);
		IInjectionBinding ToSingleton();
		IInjectionBinding ToName(object name);
		IInjectionBinding CrossContext();
	}

	public interface IInjectionBinder
	{
		IInjectionBinding Bind<T>();
		IInjectionBinding Bind(Type type);
		void Unbind<T>();
		IInjectionBinding GetBinding(Type type);
		T GetInstance<T>();
		T GetInstance<T>(object name);
		object GetInstance(Type type);
	}

	public interface ICrossContextInjectionBinder : IInjectionBinder
	{
		/// <summary>The binder shared by all contexts (owned by the first context).</summary>
		IInjectionBinder CrossContextBinder { get; set; }
	}
}

namespace strange.extensions.injector.impl
{
	public class InjectionException : Exception
	{
		/// <summary>
		/// Carries only a message in this stub, unlike StrangeIoC's InjectionException, which also
		/// records an InjectionExceptionType.
		/// </summary>
		public InjectionException(string message) : base(message) { }
	}

	public class InjectionBinding : IInjectionBinding
	{
		internal CrossContextInjectionBinder owner;
		internal Type key;
		internal object name;
		internal Type concrete;
		internal object value;
		internal bool hasValue, singleton, injected, building;

		public IInjectionBinding To<T>() { return To(typeof(T)); }
		public IInjectionBinding To(Type type) { concrete = type; return this; }
		public IInjectionBinding ToValue(object v) { value = v; hasValue = true; injected = false; return this; }
		public IInjectionBinding ToSingleton() { singleton = true; return this; }

		public IInjectionBinding ToName(object n)
		{
			owner.Remove(this);
			name = n;
			owner.Add(this);
			return this;
		}

		/// <summary>Moves the binding into the shared binder so every context resolves it.</summary>
		public IInjectionBinding CrossContext()
		{
			var shared = owner.CrossContextBinder as CrossContextInjectionBinder;
			if (shared != null && shared != owner)
			{
				owner.Remove(this);
				shared.Add(this);
			}
			return this;
		}
	}

	public class CrossContextInjectionBinder : ICrossContextInjectionBinder
	{
		readonly Dictionary<(Type, object), InjectionBinding> bindings = new Dictionary<(Type, object), InjectionBinding>();

		public IInjectionBinder CrossContextBinder { get; set; }

		internal void Add(InjectionBinding b) { b.owner = this; bindings[(b.key, b.name)] = b; }

		internal void Remove(InjectionBinding b)
		{
			InjectionBinding cur;
			if (bindings.TryGetValue((b.key, b.name), out cur) && cur == b)
			{
				bindings.Remove((b.key, b.name));
			}
		}

		public IInjectionBinding Bind<T>() { return Bind(typeof(T)); }

		/// <summary>A new binding replaces any earlier one with the same key in this binder.</summary>
		public IInjectionBinding Bind(Type type)
		{
			var b = new InjectionBinding { key = type };
			Add(b);
			return b;
		}

		public void Unbind<T>() { Unbind(typeof(T)); }

		/// <summary>Removes the binding here and in the shared cross-context binder.</summary>
		public void Unbind(Type type)
		{
			bindings.Remove((type, null));
			var shared = CrossContextBinder as CrossContextInjectionBinder;
			if (shared != null && shared != this)
			{
				shared.bindings.Remove((type, null));
			}
		}

		public IInjectionBinding GetBinding(Type type) { return Find(type, null); }

		internal InjectionBinding Find(Type type, object name)
		{
			InjectionBinding b;
			if (bindings.TryGetValue((type, name), out b))
			{
				return b;
			}
			var shared = CrossContextBinder as CrossContextInjectionBinder;
			return shared != null && shared != this ? shared.Find(type, name) : null;
		}

		public T GetInstance<T>() { return (T)GetInstance(typeof(T), null); }
		public T GetInstance<T>(object name) { return (T)GetInstance(typeof(T), name); }
		public object GetInstance(Type type) { return GetInstance(type, null); }

		internal object GetInstance(Type type, object name)
		{
			var b = Find(type, name);
			if (b == null)
			{
				throw new InjectionException("No binding for " + type.FullName + (name == null ? "" : " named " + name));
			}
			return Resolve(b);
		}

		/// <summary>Values are injected once when first handed out; singletons are built lazily.</summary>
		object Resolve(InjectionBinding b)
		{
			if (b.hasValue)
			{
				if (!b.injected && !(b.value is null))
				{
					b.injected = true;
					try
					{
						Inject(b.value);
					}
					catch
					{
						b.injected = false;
						throw;
					}
				}
				return b.value;
			}
			var type = b.concrete ?? b.key;
			if (!b.singleton)
			{
				return Create(type, null);
			}
			if (b.value == null)
			{
				if (b.building)
				{
					throw new InjectionException("Circular construction of " + type.FullName);
				}
				b.building = true;
				try
				{
					b.value = Create(type, null, x => b.value = x);
				}
				catch
				{
					b.value = null;
					throw;
				}
				finally
				{
					b.building = false;
				}
			}
			return b.value;
		}

		/// <summary>Fills the [Inject] members of an existing object, then runs its [PostConstruct] methods.</summary>
		internal object Inject(object target, IDictionary<Type, object> extra = null)
		{
			var info = TypeInfo.Of(target.GetType());
			foreach (var m in info.members)
			{
				var p = m.Item1 as PropertyInfo;
				var v = ResolveArg(p != null ? p.PropertyType : ((FieldInfo)m.Item1).FieldType, m.Item2, extra);
				if (p != null)
				{
					p.SetValue(target, v, BindingFlags.DoNotWrapExceptions, null, null, null);
				}
				else
				{
					((FieldInfo)m.Item1).SetValue(target, v);
				}
			}
			foreach (var pc in info.post)
			{
				pc.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			return target;
		}

		/// <summary>Builds an instance: constructor arguments, then [Inject] members, then [PostConstruct].
		/// <paramref name="extra"/> supplies values by type first (a signal's payload, a mediator's view).</summary>
		internal object Create(Type type, IDictionary<Type, object> extra, Action<object> onConstructed = null)
		{
			if (type.IsInterface || type.IsAbstract)
			{
				throw new InjectionException("Cannot build " + type.FullName + ": bind it to a concrete type or a value");
			}
			var info = TypeInfo.Of(type);
			object obj;
			if (info.ctor == null)
			{
				obj = Activator.CreateInstance(type);
			}
			else
			{
				var pars = info.ctor.GetParameters();
				var args = new object[pars.Length];
				for (int i = 0; i < pars.Length; i++)
				{
					args[i] = ResolveArg(pars[i].ParameterType, null, extra);
				}
				obj = info.ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			onConstructed?.Invoke(obj);
			return Inject(obj, extra);
		}

		object ResolveArg(Type type, object name, IDictionary<Type, object> extra)
		{
			object v;
			if (name == null && extra != null && extra.TryGetValue(type, out v))
			{
				return v;
			}
			return GetInstance(type, name);
		}
	}

	/// <summary>Reflection cache: constructor, [Inject] members (base classes first) and [PostConstruct] methods.</summary>
	class TypeInfo
	{
		static readonly Dictionary<Type, TypeInfo> cache = new Dictionary<Type, TypeInfo>();
		internal ConstructorInfo ctor;
		internal readonly List<(MemberInfo, object)> members = new List<(MemberInfo, object)>();
		internal readonly List<MethodInfo> post = new List<MethodInfo>();

		internal static TypeInfo Of(Type type)
		{
			TypeInfo info;
			if (cache.TryGetValue(type, out info))
			{
				return info;
			}
			info = new TypeInfo();
			var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
			info.ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(ConstructAttribute), false))
				?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (var t in chain)
			{
				foreach (var m in t.GetMembers(flags).Where(x => x is PropertyInfo || x is FieldInfo).OrderBy(x => x.MetadataToken))
				{
					var a = m.GetCustomAttribute<InjectAttribute>();
					if (a != null)
					{
						info.members.Add((m, a.name));
					}
				}
				info.post.AddRange(t.GetMethods(flags).Where(x => x.IsDefined(typeof(PostConstructAttribute), false)).OrderBy(x => x.MetadataToken));
			}
			cache[type] = info;
			return info;
		}
	}
}
