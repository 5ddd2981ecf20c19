// Stand-in for the Loom threading helper: starts real threads.
using System.Threading;

public static class Loom
{
	public static Thread StartSingleThread(ParameterizedThreadStart start, object parameter, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal, bool runInBackground = false)
	{
		var thread = new Thread(start) { Priority = priority, IsBackground = runInBackground };
		thread.Start(parameter);
		return thread;
	}
}
