namespace PirateKings.Framework
{
	/// <summary>
	/// A StrangeIoC context as the service locator sees it: typed resolution.
	/// </summary>
	public interface IStrangeBaseContext
	{
		T GetInstance<T>();
	}
}
