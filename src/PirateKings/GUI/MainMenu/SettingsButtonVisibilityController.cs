/*
 * Removes this object on platforms other than web or desktop when the login response enables game
 * sharing. On web or desktop it stays.
 */
using MideRel;
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
	public class SettingsButtonVisibilityController : MonoBehaviour
	{

		private void Awake()
		{
			if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
			{
				return;
			}
			var enabled = LoginResponseContainer.LoginResponse.Variables.share_game_enabled;
			if (enabled)
			{
				Destroy(gameObject);
			}
		}

	}
}
