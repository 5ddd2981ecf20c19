using PirateKings.Framework.DataTypes;
using UnityEngine;

namespace PirateKings.Framework.Services
{
	/// <summary>
	/// Converts points between the screen and one of the main scene's cameras.
	/// </summary>
	public interface IGameCameraService
	{
		Vector2 WorldToScreen(Vector3 worldPosition, GameCameraType camera);

		Vector3 ScreenToWorld(Vector2 screenPosition, GameCameraType camera);
	}
}
