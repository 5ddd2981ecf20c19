/*
 * Fits the perspective camera's field of view to the device aspect ratio relative to a target
 * resolution (640x960 by default), and records scale ratios and the tk2d screen-size difference
 * for other code. Init runs only in play mode after GameManager is initialized. It resets the
 * aspect, then UpdateFOV either takes a fixed FOV from the first EnforcedFovs entry whose ratio
 * matches the screen within 0.04, or scales TargetFOV by the target aspect divided by the camera
 * aspect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraResolutionManager : JellySingleton<CameraResolutionManager, CameraResolutionManager>
{
	public float TargetFOV = 60;

	public Vector2 TargetResolution = new Vector2(640, 960);
	
	public float CurrentAspectRatioDelta { get; private set; }
	public float CurrentXRatio { get; private set; }
	public float CurrentYRatio { get; private set; }
	
	public float TargetAspectRatio { get; private set; }
	public Vector2 TargetSizeDelta  { get; private set; }

	public bool RunInEditor;
	public EnforcedFOV[] EnforcedFovs;

	private static Material lineMaterial;

	public override void Init()
	{
		if (!Application.isPlaying || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
			return;

		GetComponent<Camera>().ResetAspect();
		UpdateFOV();
		
		var sizeDeltaW = tk2dCamera.Instance.ScreenExtents.width - tk2dCamera.Instance.nativeResolutionWidth;
		var sizeDeltaH = tk2dCamera.Instance.ScreenExtents.height - tk2dCamera.Instance.nativeResolutionHeight;
		
		TargetSizeDelta = new Vector2(sizeDeltaW, sizeDeltaH);
	}

	/// <summary>
	/// Compares width/height as floats. For example, 1080x1920 is 0.5625, which matches a 9:16
	/// entry exactly and also a 3:5 entry (0.6), because the difference 0.0375 is within the 0.04
	/// margin.
	/// </summary>
	bool IsCloseToRatio(float x, float y, float marginOfError = 0.04f)
	{
		float screenRatio = GetComponent<Camera>().pixelWidth / (float)GetComponent<Camera>().pixelHeight;
		float r = Mathf.Abs(screenRatio - x / y);
		var result = r <= marginOfError;
		return result;
	}

	/// <summary>
	/// When several entries match, array order decides; null means none matched.
	/// </summary>
	EnforcedFOV GetEnforcedFOVForResolution()
	{
		foreach (var enforcedFov in EnforcedFovs)
		{
			if (IsCloseToRatio(enforcedFov.RatioX, enforcedFov.RatioY, 0.04f))
				return enforcedFov;
		}

		return null;
	}

	private void UpdateFOV()
	{
		TargetAspectRatio = TargetResolution.x / TargetResolution.y;
		// With the 640x960 default (0.667) on a 0.5625 screen this is about 1.185, which turns a
		// TargetFOV of 60 into about 71.
		CurrentAspectRatioDelta = TargetAspectRatio / GetComponent<Camera>().aspect;

		var enforcedFov = GetEnforcedFOVForResolution();
		if (enforcedFov != null)
			GetComponent<Camera>().fieldOfView = enforcedFov.TargetFOV;
		else
			GetComponent<Camera>().fieldOfView = TargetFOV * CurrentAspectRatioDelta;

		// Pixel scale against the target resolution, e.g. 1080 / 640 = 1.6875.
		CurrentXRatio = GetComponent<Camera>().pixelWidth / TargetResolution.x;
		CurrentYRatio = GetComponent<Camera>().pixelHeight / TargetResolution.y;
	}

	[System.Serializable]
	public class EnforcedFOV
	{
		public float RatioX;
		public float RatioY;
		public float TargetFOV;
	}
}
