/*
 * Tracks where the player's pirate avatar is by keeping the last location sent on
 * PlayerPirateAvatarLocationChangedSignal. It reports OutOfScreen until the first dispatch
 * arrives.
 */
using PirateKings.Framework.Signals.PirateAvatars;
using PirateKings.Game.MyPirateAvatar.DataTypes;

namespace PirateKings.Framework.Services
{
	public interface IPlayerPirateAvatarLocationService
	{
		PirateAvatarLocationType CurrentLocation { get; }
	}

	public class PlayerPirateAvatarLocationService : IPlayerPirateAvatarLocationService
	{
		public PlayerPirateAvatarLocationService(PlayerPirateAvatarLocationChangedSignal signal)
		{
			CurrentLocation = PirateAvatarLocationType.OutOfScreen;

			// The listener is attached for the service's whole lifetime. Nothing shown here
			// removes it.
			signal.AddListener(OnLocationChanged);
		}

		private void OnLocationChanged(PirateAvatarLocationType location)
		{
			CurrentLocation = location;
		}

		public PirateAvatarLocationType CurrentLocation
		{
			get; private set;
		}
	}
}
