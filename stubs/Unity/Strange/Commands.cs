// Stand-in for StrangeIoC: commands, the command binder and the signal command binder.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
	public interface ICommandBinding
	{
		ICommandBinding To<T>();
		/// <summary>Runs the commands one after another; a retained one holds the next until Release, Fail stops the rest.</summary>
		ICommandBinding InSequence();
	}

	public interface ICommandBinder
	{
		ICommandBinding Bind<T>();
	}
}

namespace strange.extensions.command.impl
{
	public class Command
	{
		internal CommandBinder binder;
		internal CommandBinder.Run run;

		public bool retain { get; private set; }
		public bool failed { get; private set; }

		public virtual void Execute() { }

		/// <summary>Keeps the command alive after Execute until Release or Fail.</summary>
		public virtual void Retain() { retain = true; }

		public virtual void Release()
		{
			retain = false;
			binder?.Finished(this);
		}

		public virtual void Fail()
		{
			retain = false;
			failed = true;
			binder?.Finished(this);
		}
	}

	public class CommandBinding : ICommandBinding
	{
		internal readonly List<Type> commands = new List<Type>();
		internal bool sequence;

		public ICommandBinding To<T>() { return To(typeof(T)); }
		public ICommandBinding To(Type type) { commands.Add(type); return this; }
		public ICommandBinding InSequence() { sequence = true; return this; }
	}

	/// <summary>Binds keys to commands. This default binder is fed by nothing; SignalCommandBinder feeds it from signals.</summary>
	public class CommandBinder : ICommandBinder
	{
		internal class Run
		{
			internal Type[] commands;
			internal int index;
			internal bool sequence;
			internal IDictionary<Type, object> payload;
		}

		readonly Dictionary<object, CommandBinding> bindings = new Dictionary<object, CommandBinding>();
		readonly HashSet<Command> retained = new HashSet<Command>();

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public ICommandBinding Bind<T>() { return Bind(typeof(T)); }

		public virtual ICommandBinding Bind(object key)
		{
			CommandBinding b;
			if (!bindings.TryGetValue(key, out b))
			{
				bindings[key] = b = new CommandBinding();
			}
			return b;
		}

		/// <summary>Builds and executes the key's commands; <paramref name="payload"/> values are injected by type.</summary>
		internal void ReactTo(object key, IDictionary<Type, object> payload)
		{
			CommandBinding b;
			if (bindings.TryGetValue(key, out b) && b.commands.Count > 0)
			{
				Next(new Run { commands = b.commands.ToArray(), sequence = b.sequence, payload = payload });
			}
		}

		void Next(Run run)
		{
			while (run.index < run.commands.Length)
			{
				var c = (Command)((CrossContextInjectionBinder)injectionBinder).Create(run.commands[run.index++], run.payload);
				c.binder = this;
				c.run = run;
				c.Execute();
				if (c.retain)
				{
					retained.Add(c);
					if (run.sequence)
					{
						return;
					}
				}
				else if (c.failed && run.sequence)
				{
					return;
				}
			}
		}

		/// <summary>Release or Fail of a retained command; a released step of a sequence starts the next one.</summary>
		internal void Finished(Command c)
		{
			if (!retained.Remove(c))
			{
				return;
			}
			if (c.run.sequence && !c.failed)
			{
				Next(c.run);
			}
		}
	}

	/// <summary>Binding a signal type makes it a singleton (if unbound) and runs the commands on each Dispatch.</summary>
	public class SignalCommandBinder : CommandBinder
	{
		readonly HashSet<BaseSignal> hooked = new HashSet<BaseSignal>();

		public override ICommandBinding Bind(object key)
		{
			var binding = base.Bind(key);
			var type = (Type)key;
			if (injectionBinder.GetBinding(type) == null)
			{
				injectionBinder.Bind(type).ToSingleton();
			}
			var signal = (BaseSignal)injectionBinder.GetInstance(type);
			if (hooked.Add(signal))
			{
				signal.CommandHook += args => ReactTo(key, Payload(signal, args));
			}
			return binding;
		}

		static IDictionary<Type, object> Payload(BaseSignal signal, object[] args)
		{
			var types = signal.GetTypes();
			var map = new Dictionary<Type, object>();
			for (int i = 0; i < args.Length; i++)
			{
				map[types[i]] = args[i];
			}
			foreach (var a in args)
			{
				if (a != null)
				{
					map.TryAdd(a.GetType(), a);
				}
			}
			return map;
		}
	}
}
