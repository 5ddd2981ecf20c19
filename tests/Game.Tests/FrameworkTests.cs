// The maker's framework the game is built on: JSON replies, tweens, singletons and the service locator.
using System.Collections;
using Easing;
using MideRel;
using PirateKings.Assets.Scripts.Framework.BootStrapper;
using PirateKings.Framework;
using PirateKings.Framework.Views;
using strange.extensions.injector.impl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class FrameworkTests
	{
		[Fact]
		public void ServerReplyParsesIntoTheGamesResponseClass()
		{
			SpinWheelResponse response = null;
			IEnumerator load = JsonUtil.LoadJsonData<SpinWheelResponse>(
				"{\"ErrorCode\":\"OK\",\"SlotId\":9,\"RandomAttackTarget\":{\"Name\":\"Bob\",\"PlayerType\":\"Random\",\"FBID\":0},\"RevengeList\":[{\"PlayerType\":\"Revenge\"}],\"PlayerState\":{\"Cash\":1200,\"Spins\":7}}",
				r => response = r);
			while (load.MoveNext()) { }
			Assert.True(response.IsValid);
			Assert.Equal(9, response.SlotId);
			Assert.Equal(SimplePlayer.SimplePlayerType.Random, response.RandomAttackTarget.PlayerType);
			Assert.Equal(SimplePlayer.SimplePlayerType.Revenge, response.RevengeList[0].PlayerType);
			Assert.Equal(1200, response.PlayerState.Cash);
		}

		[Fact]
		public void TweenReachesItsEndValueAndCompletesOverFrames()
		{
			EngineHost.Reset();
			var tween = new GameObject("Cash").AddComponent<ValueToTween>();
			float value = -1;
			bool completed = false;
			tween.OnValueChanged += v => value = v;
			tween.OnTweenComplete += () => completed = true;
			// As IslandCash plays it, on the unscaled clock.
			tween.Play(0f, 10f, 2f, EaseType.Linear, 0.5f, true);
			EngineHost.RunFrame();
			EngineHost.SkipTime(1.5f);
			EngineHost.RunFrame();
			Assert.InRange(value, 4f, 6f);
			Assert.False(completed);
			EngineHost.SkipTime(2f);
			EngineHost.RunFrame();
			Assert.Equal(10f, value);
			Assert.True(completed);
		}

		[Fact]
		public void SingletonInstanceIsFoundBeforeItsAwake()
		{
			EngineHost.Reset();
			ConfettiEffect made = null, found = null;
			EngineHost.Build(() =>
			{
				made = new GameObject("Confetti").AddComponent<ConfettiEffect>();
				found = ConfettiEffect.Instance;
			});
			Assert.NotNull(made);
			Assert.Same(made, found);
		}

		[Fact]
		public void ServiceLocatorResolvesCrossContextServicesFromAnyContext()
		{
			Boot.Contexts();
			var bootstrapper = (BaseMvcsContext)Object.FindObjectOfType<BootstrapperContextView>().context;
			var prelogin = (BaseMvcsContext)Object.FindObjectOfType<PreloginContextView>().context;
			// The bootstrapper registers PreloginManager across contexts: the prelogin context hands out the same one.
			Assert.Same(bootstrapper.GetInstance<PreloginManager>(), prelogin.GetInstance<PreloginManager>());
			Assert.Same(prelogin.GetInstance<PreloginManager>(), JellyServiceLocator.PreloginManager);
			// A binding local to the bootstrapper is not seen from prelogin, but the locator falls back to it.
			Assert.Throws<InjectionException>(() => prelogin.GetInstance<IClientSideNotifications>());
			Assert.Same(bootstrapper.GetInstance<IClientSideNotifications>(), JellyServiceLocator.ClientSideNotifications);
		}
	}
}
