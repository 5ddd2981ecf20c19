/*
 * Admin panel that can force a crash and point the game client at a named server configuration.
 * Awake destroys it unless the master configuration reports development. Each connect method
 * builds a retry communicator for the chosen configuration's server address and gives it the
 * shared coroutine service. It then installs the communicator on the client and reinitializes the
 * client.
 */
using Facebook.Unity;
using Fabric.Crashlytics;
using UnityEngine;
using Assets.Scripts.Web_Service;
using MideRel;
using PirateKingsConfigurationEditor;

namespace PirateKings.Debug.AdminPanel.Common
{
	public class MasterAdminController : AbstractAdminPanel
	{
		protected void Awake()
		{
			if (PirateKingsClientMasterConfiguration.Instance.IsDevelopment == false)
			{
				// In production destroy this AdminPanel
				Destroy(gameObject);
			}
		}

		public void Crash()
		{
			// Crashlytics.Crash makes the app crash on purpose, so crash reporting can be checked.
			Crashlytics.Crash();
		}

		public void ConnectToProd()
		{
			PirateKingsClientConfiguration configuration = PirateKingsClientMasterConfiguration.Instance.GetConfiguration("Prod");
			
			var serverAddress = configuration.PirateKingsServerAddress;

			var simpleRetryCommunicator = new SimpleRetryCommunicator(2, serverAddress, 1.5f, 5f)
			{
				CoroutineService = JellyServiceLocator.CoroutineService
			};

			JellyServiceLocator.CkmClient.ServerCommunicator = simpleRetryCommunicator;
			JellyServiceLocator.CkmClient.Initialize();
		}
		
		public void ConnectToSecondary()
		{
			PirateKingsClientConfiguration configuration = PirateKingsClientMasterConfiguration.Instance.GetConfiguration("Secondary");
			
			var serverAddress = configuration.PirateKingsServerAddress;

			var simpleRetryCommunicator = new SimpleRetryCommunicator(2, serverAddress, 1.5f, 5f)
			{
				CoroutineService = JellyServiceLocator.CoroutineService
			};

			JellyServiceLocator.CkmClient.ServerCommunicator = simpleRetryCommunicator;
			JellyServiceLocator.CkmClient.Initialize();
		}
	}
}
