using System;
using System.Reflection;
using MideRel;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	[Collection("Engine")]
	public class AvatarsTests
	{
		readonly ITestOutputHelper _out;
		public AvatarsTests(ITestOutputHelper o) { _out = o; }

		[Fact]
		public void Diag()
		{
			using (var game = new GameRun().Start())
			{
				var ai = JellyServiceLocator.AndroidInput;
				var f = typeof(AndroidInputManager).GetField("OnClosePopup", BindingFlags.Instance | BindingFlags.NonPublic);
				var d = (Delegate)f.GetValue(ai);
				foreach (var h in d.GetInvocationList())
				{
					try { h.DynamicInvoke(); _out.WriteLine("ok " + h.Method.DeclaringType + "." + h.Method.Name); }
					catch (Exception e) { _out.WriteLine("FAIL " + h.Method.DeclaringType + "." + h.Method.Name + " " + (e.InnerException ?? e).ToString().Split('\n')[0] + " " + (e.InnerException ?? e).StackTrace?.Split('\n')[0]); }
				}
			}
		}
	}
}
