/*
 * Converts positions between world space and screen pixels through one of four cameras given at
 * construction. Each call picks its camera with a GameCameraType value, and both conversions share
 * GetCameraOfType, so a given type always maps to the same camera.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Services
{
	public class GameCameraService : IGameCameraService
	{
		private readonly Camera _worldCamera;
		private readonly Camera _guiCamera;
		private readonly Camera _tkCamera;
		private readonly Camera _fxCamera;

		public GameCameraService(Camera worldCamera, Camera guiCamera, Camera tkCamera, Camera fxCamera)
		{
			_worldCamera = worldCamera;
			_guiCamera = guiCamera;
			_tkCamera = tkCamera;
			_fxCamera = fxCamera;
		}

		public Vector2 WorldToScreen(Vector3 worldPosition, GameCameraType camera)
		{
			Camera gameCamera = GetCameraOfType(camera);
			Vector3 screenPos = gameCamera.WorldToScreenPoint(worldPosition);
			// The depth that WorldToScreenPoint returns in z is dropped, so only the pixel
			// position comes back.
			return new Vector2(screenPos.x, screenPos.y);
		}

		public Vector3 ScreenToWorld(Vector2 screenPosition, GameCameraType camera)
		{
			Camera gameCamera = GetCameraOfType(camera);
			// The two-argument Vector3 constructor sets z to 0. ScreenToWorldPoint reads z as the
			// distance from the camera, so the point lies on the camera's own plane.
			var screenPoint = new Vector3(screenPosition.x, screenPosition.y);
			return gameCamera.ScreenToWorldPoint(screenPoint);
		}

		private Camera GetCameraOfType(GameCameraType cameraType)
		{
			switch (cameraType)
			{
				case GameCameraType.World:
					return _worldCamera;
				case GameCameraType.Gui:
					return _guiCamera;
				case GameCameraType.TkGui:
					return _tkCamera;
				// Any value other than World, Gui or TkGui falls through to the fx camera,
				// including values the enum does not name.
				default:
					return _fxCamera;
			}
		}
	}
}
