using Assets.Scripts.Web_Service;
using PirateKings.Debug.AdminPanel.Common;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	/// <summary>
	/// Toggles simulated server errors on the debug communicator.
	/// </summary>
	public class ServerDebugAdminPanel : BasicOpenPanel
	{
		/// <summary>
		/// Never assigned here, so the toggles need it set first to avoid a null reference.
		/// </summary>
		private DebugSimpleRetryCommunicator _communicator;

		public void OnDebugActivateToggle(bool isDebugActive)
		{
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
