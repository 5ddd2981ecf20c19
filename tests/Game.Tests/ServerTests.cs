// The game's client (CKMClient, bound by PreloginContext) against the game server stand-in over real HTTP.
using System;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using MideRel;
using Newtonsoft.Json;
using PirateKingsConfigurationEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class ServerTests : IDisposable
	{
		private readonly GameServer.Server _server = new GameServer.Server();
		private readonly CKMClient _client;

		// Starts the server and the game's contexts, then logs in with the arguments Preloader passes.
		public ServerTests()
		{
			_server.Start(0);
			Boot.Contexts(_server.BaseAddress.TrimEnd('/'));
			Application.platform = RuntimePlatform.Android;
			_client = JellyServiceLocator.CkmClient;
			var fb = JellyServiceLocator.PirateKingsFacebook;
			var login = Call<LoginResponse>(done => _client.Login(JellyUniqueIdentifierUtil.GetUniqueIdentifier(), null, null, fb.ScopedUserId, fb.UserFullName, fb.Email,
				JellyServiceLocator.LanguageManager.CurrentLanguageCode, fb.PlayingFriendsIds, PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersionFormatted,
				fb.BusinesToken, r => done(LoginResponseContainer.LoginResponse = r)));
			Assert.True(login.IsValid);
		}

		public void Dispose()
		{
			_server.Stop();
		}

		private static T Call<T>(Action<Action<T>> call) where T : BaseServerResponse
		{
			T response = null;
			call(r => response = r);
			Assert.True(EngineHost.RunUntil(() => response != null, 15));
			return response;
		}

		[Fact]
		public void LoginElsewhereExpiresTheSession()
		{
			var again = new LoginRequest(JellyUniqueIdentifierUtil.GetUniqueIdentifier(), null, null, "token", null, 304, LoginRequest.PlatformType.Android, null, null, "en", null, null);
			_server.Game.Handle("v4.0/login", JsonConvert.SerializeObject(again));
			Assert.Equal(ErrorCodeType.SessionExpired, Call<SpinWheelResponse>(done => _client.SpinWheel(-1, done)).ErrorCode);
		}
	}
}
