using Assets.Scripts.Web_Service;
using MideRel;
using PirateKingsConfigurationEditor;
using PirateKings.Debug.AdminPanel.Common;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	/// <summary>
	/// Toggles simulated server errors on the debug communicator.
	/// </summary>
	public class ServerDebugAdminPanel : BasicOpenPanel
	{
		/// <summary>
		/// Assigned by the debug-activate toggle, so the other toggles need it switched on first to avoid a null reference.
		/// </summary>
		private DebugSimpleRetryCommunicator _communicator;

		public void OnDebugActivateToggle(bool isDebugActive)
		{
			// As MasterAdminController switches servers: the client gets a new communicator for the configured
			// server, the debug one while active, a plain one after.
			string address = PirateKingsClientMasterConfiguration.Instance.PirateKingsServerBaseAddress;
			if (isDebugActive)
			{
				_communicator = new DebugSimpleRetryCommunicator(2, address, 1.5f, 5f);
			}
			SimpleRetryCommunicator communicator = isDebugActive ? _communicator : new SimpleRetryCommunicator(2, address, 1.5f, 5f);
			communicator.CoroutineService = JellyServiceLocator.CoroutineService;
			JellyServiceLocator.CkmClient.ServerCommunicator = communicator;
			JellyServiceLocator.CkmClient.Initialize();
		}

		public void OnAttemptToFBConnectOnNewUserToggle(bool isOn)
		{
			_communicator.IsAttemptToFBConnectOnNewUserError = isOn;
		}

		public void OnLoginConnectionFailureToggle(bool isOn)
		{
			_communicator.IsLoginConnectionFailure = isOn;
		}

		public void OnOldGameClientToggle(bool isOn)
		{
			_communicator.IsOldGameClientError = isOn;
		}

		public void OnOldGameServerToggle(bool isOn)
		{
			_communicator.IsOldGameServerError = isOn;
		}

		public void OnFBInvalidTokenToggle(bool isOn)
		{
			_communicator.IsFbTokenInvalidError = isOn;
		}

		public void OnGeneralConnectionErrorToggle(bool isOn)
		{
			_communicator.IsGeneralConnectionError = isOn;
		}
	}
}
