/*
 * Destroys this object on web or desktop, and whenever the login response has game sharing turned
 * off.
 */
using MideRel;
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
	public class ShareGameRegionVisibilityController : MonoBehaviour
	{
		private void Awake()
		{
			if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
			{
				Destroy(gameObject);
			}

			var enabled = LoginResponseContainer.LoginResponse.Variables.share_game_enabled;
			if (!enabled)
			{
				Destroy(gameObject);
			}
		}
	}
}
