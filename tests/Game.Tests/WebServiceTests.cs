// Tests of the game's web service layer: its requests and replies on the wire.
using System.Collections;
using System.Text;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	public class WebServiceTests
	{
		/// <summary>
		/// Parse steps the loader's enumerator through to the end without an engine, so the
		/// callback has fired by the time it returns; if the callback never fires, the result stays
		/// null.
		/// </summary>
		private static T Parse<T>(string json) where T : class
		{
			T result = null;
			IEnumerator load = JsonUtil.LoadJsonData<T>(json, r => result = r);
			while (load.MoveNext()) { }
			return result;
		}

		private static string Login(GameServer.Server server, string udid)
		{
			// As CKMClient.Login builds the request and CKMClient.SerializeRequest sends it.
			var request = new LoginRequest(udid, null, null, "token", null, 304, LoginRequest.PlatformType.Android, null, null, "en", null, null);
			// The body passes through ASCII bytes as if it were sent, so any non-ASCII character
			// in the request would arrive as '?'.
			byte[] body = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(request));
			// The request goes straight to the server's handler instead of over HTTP.
			return server.Game.Handle("v4.0/login", Encoding.ASCII.GetString(body));
		}

		[Fact]
		public void LoginReplyWithoutWheelEconomyIsInvalid()
		{
			var server = new GameServer.Server();
			server.Start(0);
			try
			{
				JObject reply = JObject.Parse(Login(server, "device-2"));
				// A reply without the wheel economy, and a reply carrying only an error code, must
				// both be rejected as invalid.
				reply.Remove("WheelEconomy");
				Assert.False(Parse<LoginResponse>(reply.ToString()).IsValid);
				Assert.False(Parse<LoginResponse>("{\"ErrorCode\":\"SessionExpired\"}").IsValid);
			}
			finally
			{
				server.Stop();
			}
		}
	}
}
