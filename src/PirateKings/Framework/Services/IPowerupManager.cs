using System;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;

namespace PirateKings.Framework.Services
{
	/// <summary>
	/// The power-ups loaded from the server's data, by type.
	/// </summary>
	public interface IPowerupManager : IDisposable
	{
		List<PowerupBase> Powerups { get; }

		/// <summary>Null when the server data had no section for this type.</summary>
		PowerupBase GetPowerUp(PowerupType type);

		/// <summary>Restarts the timed power-ups that still have time left after login.</summary>
		void ActivatePurchasedPowerUps();
	}
}
