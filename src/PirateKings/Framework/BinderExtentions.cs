/*
 * Shorthand for cross-context bindings, visible to other contexts. The type-only forms let the
 * binder create one shared instance. The instance forms bind a given object, and the two-type form
 * maps an interface to the supplied implementation value.
 */
using strange.extensions.injector.api;

namespace PirateKings.Framework
{
	public static class BinderExtentions
	{
		public static void RegisterCrossContextSingleton<T>(this ICrossContextInjectionBinder injectionBinder)
		{
			injectionBinder.Bind<T>().ToSingleton().CrossContext();
		}

		public static void RegisterCrossContextSingleton<I, T>(this ICrossContextInjectionBinder injectionBinder)
		{
			injectionBinder.Bind<I>().To<T>().ToSingleton().CrossContext();
		}

		public static void RegisterCrossContextSingleton<T>(this ICrossContextInjectionBinder injectionBinder, T instance)
		{
			injectionBinder.Bind<T>().ToValue(instance).ToSingleton().CrossContext();
		}
		
		public static void RegisterCrossContextSingleton<I, T>(this ICrossContextInjectionBinder injectionBinder, T instance)
		{
			injectionBinder.Bind<I>().To<T>().ToValue(instance).CrossContext();
		}
	}
}
