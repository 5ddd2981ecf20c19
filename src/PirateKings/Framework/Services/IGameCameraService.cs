namespace PirateKings.Framework.Services
{
	/// <summary>
	/// The main scene's camera service, as the gameplay context binds it.
	/// </summary>
	public interface IGameCameraService
	{
	}
}
