// The game's client (CKMClient, bound by PreloginContext) against the game server stand-in over real HTTP.
using System;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using MideRel;
using PirateKingsConfigurationEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit never runs classes in the "Engine" collection in parallel with each other; that
	/// matters because these tests share static game state such as JellyServiceLocator and
	/// LoginResponseContainer.
	/// </summary>
	[Collection("Engine")]
	public class ServerTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own freshly started
		/// server and logs in again.
		/// </summary>
		private readonly GameServer.Server _server = new GameServer.Server();
		private readonly CKMClient _client;

		// Starts the server and the game's contexts, then logs in with the arguments Preloader passes.
		public ServerTests()
		{
			_server.Start(0);
			// Boot.Contexts needs the server's base address, which is only read after Start, so
			// these two calls cannot swap places.
			Boot.Contexts(_server.BaseAddress.TrimEnd('/'));
			Application.platform = RuntimePlatform.Android;
			_client = JellyServiceLocator.CkmClient;
			var fb = JellyServiceLocator.PirateKingsFacebook;
			// The login callback stores the reply in LoginResponseContainer before passing it on,
			// so game code that reads the container sees the same reply the test checks.
			var login = Call<LoginResponse>(done => _client.Login(JellyUniqueIdentifierUtil.GetUniqueIdentifier(), null, null, fb.ScopedUserId, fb.UserFullName, fb.Email,
				JellyServiceLocator.LanguageManager.CurrentLanguageCode, fb.PlayingFriendsIds, PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersionFormatted,
				fb.BusinesToken, r => done(LoginResponseContainer.LoginResponse = r)));
			Assert.True(login.IsValid);
		}

		public void Dispose()
		{
			_server.Stop();
		}

		/// <summary>
		/// Call turns the client's callback API into a blocking call: the callback captures the
		/// reply, and the engine is pumped until the reply arrives or the limit of 15 runs out,
		/// which fails the assert.
		/// </summary>
		private static T Call<T>(Action<Action<T>> call) where T : BaseServerResponse
		{
			T response = null;
			call(r => response = r);
			Assert.True(EngineHost.RunUntil(() => response != null, 15));
			return response;
		}

		[Fact]
		public void APromoCodeCreditsItsRewardOnceAndAnUnknownCodeIsRefused()
		{
			// Cash is read before the code is used, so the checks are relative: with 5000 at the
			// start, the balance must be 105000 afterwards, and it must stay there after the
			// repeated code and the unknown code are refused.
			int cash = _client.LatestPlayerImage.Cash;
			var used = Call<PromoCodeResponse>(done => _client.UsePromoCode("PIRATEGOLD", done));
			Assert.Equal(ErrorCodeType.OK, used.ErrorCode);
			Assert.Equal(PromoType.Cash, used.PromoType);
			Assert.Equal(100000, used.Amount);
			Assert.Equal(cash + 100000, _client.LatestPlayerImage.Cash);
			Assert.Equal(ErrorCodeType.InvalidRequest, Call<PromoCodeResponse>(done => _client.UsePromoCode("PIRATEGOLD", done)).ErrorCode);
			Assert.Equal(ErrorCodeType.InvalidRequest, Call<PromoCodeResponse>(done => _client.UsePromoCode("NOSUCHCODE", done)).ErrorCode);
			Assert.Equal(cash + 100000, _client.LatestPlayerImage.Cash);
		}
	}
}
