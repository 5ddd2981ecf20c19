// The game's start-up contexts built in-process as scenes 0 and 1 build them, for the tests that use its services.
using System;
using MideRel;
using MideRel.FacebookConnector.Utils;
using PirateKings.Assets.Scripts.Framework.BootStrapper;
using PirateKings.Framework.Views;
using PirateKingsConfigurationEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Classes that touch the engine's static state run one at a time.
	[CollectionDefinition("Engine")]
	public class EngineCollection
	{
	}

	internal static class Boot
	{
		// The game reads its server settings once; a test's own server needs them read again.
		public static void ReloadConfiguration()
		{
			typeof(PirateKingsClientMasterConfiguration).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		// Resets the engine, points the game's server setting at serverAddress, then wakes the bootstrap
		// object (scene 0), which loads scene 1: the prelogin context view.
		public static void Contexts(string serverAddress = "http://127.0.0.1:9")
		{
			EngineHost.Reset();
			// A main scene built by an earlier test leaves its context with the locator, which asks it first.
			JellyServiceLocator.SetGameplayContext(null);
			Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", serverAddress);
			ReloadConfiguration();
			EngineHost.RegisterScene(1, () => new GameObject("PreloginContextView").AddComponent<PreloginContextView>());
			EngineHost.Build(() =>
			{
				var go = new GameObject("Bootstrapper");
				go.AddComponent<AppsFlyerTrackerCallbacks>();
				go.AddComponent<RalraFenSettings>();
				go.AddComponent<AvatarMaterialContainer>();
				go.AddComponent<BootstrapperContextView>();
			});
			EngineHost.RunFrame();
		}
	}
}
