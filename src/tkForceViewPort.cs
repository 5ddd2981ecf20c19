/*
 * Keeps a tk2d camera's viewport centered at the target width on wider screens, recomputing it in
 * Awake, Start and every Update. When _setNativeResolution is on, it also sets the camera's forced
 * and native resolution to the screen size. Screens narrower than the target return early, which
 * skips this resolution update too.
 */
using UnityEngine;

public class tkForceViewPort : MonoBehaviour 
{
	private tk2dCamera _camera;

	[SerializeField]
	private Vector2 _targetResolution;
	[SerializeField]
	private bool _setNativeResolution = true;

	private void Awake()
	{
		_camera = GetComponent<tk2dCamera>();
		// Running here in Awake applies the rect before any Start method runs.
		SetViewportRect();
	}

	private void Start()
	{
		SetViewportRect();
	}

	void Update () 
	{
		SetViewportRect();
	}

	void SetViewportRect()
	{
		var targetWidth = _targetResolution.x;
		
		if (Screen.width < targetWidth)
			return;
		
		var actualWidth = (float) System.Math.Max(Screen.width, targetWidth);
		var rect = new Rect();

		var reminder = (actualWidth - targetWidth);
		var toCenter = reminder / 2f;

		var left = toCenter / actualWidth;

		rect.x = left;
		rect.y = 0;
		rect.height = 1;
		rect.width = targetWidth / actualWidth;

		_camera.CameraSettings.rect = rect;

		//Set resolution for dyanmic zoom.
		if (_setNativeResolution)
		{
			_camera.forceResolution = new Vector2(Screen.width, Screen.height);
			_camera.nativeResolutionWidth = Screen.width;
			_camera.nativeResolutionHeight = Screen.height;
		}
	}
}
