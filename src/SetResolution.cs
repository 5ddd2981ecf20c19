using UnityEngine;

public class SetResolution : MonoBehaviour 
{
	private tk2dCamera _camera;

	// Use this for initialization
	void Start () 
	{
		_camera = GetComponent<tk2dCamera>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Keeps tk2d's native size equal to the live screen every frame, so one interface pixel
		// maps to one screen pixel.
		_camera.nativeResolutionHeight = Screen.height;
		_camera.nativeResolutionWidth = Screen.width;
	}
}
