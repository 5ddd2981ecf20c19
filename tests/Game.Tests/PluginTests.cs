// The plug-ins as the game drives them: BestHTTP fetching through WSCommunicator.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class PluginTests
	{
		[Fact]
		public void WSCommunicatorPostsOverBestHttpAndReadsTheReply()
		{
			Boot.Contexts();
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			using var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			Task.Run(() =>
			{
				var context = listener.GetContext();
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				byte[] reply = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + body);
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			});

			var communicator = new WSCommunicator(url + "v3.2/stats/get/", Encoding.ASCII.GetBytes("{\"a\":1}"));
			Assert.True(EngineHost.RunUntil(() => communicator.IsDone, 10));
			Assert.Equal("POST {\"a\":1}", communicator.Text);
		}
	}
}
