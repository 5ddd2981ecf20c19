/*
 * Every frame, centers a viewport of the target width on screens wider than that width, while
 * narrower screens keep the previous rect. For a 640 target on a 1024-wide screen, x is 192 / 1024
 * = 0.1875 and the width is 0.625.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ForceViewPortRect : MonoBehaviour 
{
	private Camera _camera;
	[SerializeField]
	private Vector2 _targetResolution;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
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

		_camera.rect = rect;
	}
}
