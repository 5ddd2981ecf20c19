/*
 * Closes the app. Execute locks input, hides the popup background and logs the session end. It
 * then asks the coroutine service to run ExitGame after a wait of 1, and ExitGame calls
 * Application.Quit. The lock is held through the wait and is not released here.
 */
using PirateKings.Framework.Services;
using PirateKings.Input;
using strange.extensions.command.impl;
using Debug = UnityEngine.Debug;

namespace PirateKings.Framework.Commands.Popups
{
	public class CloseApplicationCommand : Command
	{
		[Inject]
		public ICoroutineService CoroutineService { get; set; }

		[Inject]
		public IPopupManager PopupManager { get; set; }

		[Inject]
		public ILegacyInputManager InputManager { get; set; }

		private InputLockObject _lock;

		public CloseApplicationCommand()
		{
		}

		public override void Execute()
		{
			_lock = InputManager.LockInput(new InputLockRequest(InputMode.None, "ExitAppLock", "Lock input before app close", true));
			PopupManager.HideBackground();
			AnalyticsManager.LogEndSession();

			CoroutineService.WaitFor(ExitGame, 1);
		}

		private void ExitGame()
		{
			Debugger.Log("Quit Application");

			UnityEngine.Application.Quit();
		}
	}
}
