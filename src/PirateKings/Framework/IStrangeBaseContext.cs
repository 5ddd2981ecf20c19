using strange.extensions.injector.api;

namespace PirateKings.Framework
{
	/// <summary>
	/// A StrangeIoC context as the service locator sees it: its binder and typed resolution.
	/// </summary>
	public interface IStrangeBaseContext
	{
		ICrossContextInjectionBinder InjectionBinder { get; }

		T GetInstance<T>();
	}
}
