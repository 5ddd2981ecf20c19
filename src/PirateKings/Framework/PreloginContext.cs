/*
 * Sets up the pre-login context. It registers itself with JellyServiceLocator, drops any existing
 * bindings for the server client, its communicator, the power-up data manager and the friends
 * manager, and registers them again as cross-context singletons so later contexts share those
 * instances. The server client is created and initialised during binding.
 */
using Assets.Scripts.Web_Service;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Mediators;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework;
using PirateKings.Framework.Views;
using PirateKings.Managers.Friends;
using PirateKingsConfigurationEditor;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;

namespace PirateKings.Framework
{
	public class PreloginContext : BaseMvcsContext
	{
		#region register and bind

		public PreloginContext(MonoBehaviour view) : base(view)
		{
		}

		protected override void MapBindings()
		{
			// setup the service locator
			JellyServiceLocator.SetPreloginContext(this);

			// Remove bindings to join cross context level
			injectionBinder.Unbind<CKMClient>();
			injectionBinder.Unbind<ServerCommunicator>();
			injectionBinder.Unbind<PowerupDataManager>();
			injectionBinder.Unbind<IFriendsManager>();

			BindCkmClient();

			injectionBinder.RegisterCrossContextSingleton<PowerupDataManager>();
			injectionBinder.RegisterCrossContextSingleton<IFriendsManager, FriendsManager>();
		}

		private void BindCkmClient()
		{
			string hostname = PirateKingsClientMasterConfiguration.Instance.PirateKingsServerBaseAddress;
			SimpleRetryCommunicator simpleRetryCommunicator = new SimpleRetryCommunicator(2, hostname, 1.5f, 5f);

			// The communicator is registered before CKMClient, so it is already bound when
			// GetInstance creates and initialises the client just below.
			injectionBinder.RegisterCrossContextSingleton<ServerCommunicator>(simpleRetryCommunicator);
			injectionBinder.RegisterCrossContextSingleton<CKMClient>();
			(injectionBinder.GetInstance<CKMClient>() as CKMClient).Initialize();

			// Both objects are handed to the base context's disposables list.
			this.AddToDisposablesList<CKMClient>();
			this.AddToDisposablesList<ServerCommunicator>();
		}

		#endregion
	}
}
