// Stand-in for the game's server: command-line entry, `GameServer PORT [STATEFILE]`.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var server = new Server();
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 0, null, args.Length > 1 ? args[1] : null);
			Console.WriteLine("GameServer listening on " + server.BaseAddress);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
