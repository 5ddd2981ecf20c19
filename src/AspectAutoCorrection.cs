using MideRel;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Automatically corrects transform to be always Full Screen no matter what aspect
/// </summary>
public class AspectAutoCorrection : MonoBehaviour
{
    /// <summary>
    /// Corrects position according to the aspect
    /// </summary>
    public bool X = true,
                Y = true,
                Z = true;

    /// <summary>
    /// Corrects local position of the object
    /// </summary>
    public bool IsLocalPosition = true;

    void Start()
    {
        Camera mainCamera = CameraResolutionManager.Instance.GetComponent<Camera>();
        Vector3 dist = mainCamera.transform.position - transform.position;
        // Frustum height at the object's distance for the target FOV: h = 2·d·tan(fov/2). At d=10
        // and 60°, that is about 11.55.
        float neededHeight = 2f * dist.magnitude * Mathf.Tan(CameraResolutionManager.Instance.TargetFOV * 0.5f * Mathf.Deg2Rad);
        float neededWidth = neededHeight * CameraResolutionManager.Instance.TargetAspectRatio;

        float fullHeight = 2f * dist.magnitude * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // Uses fullHeight, so xDelta combines the field-of-view ratio with camera aspect divided by
        // target aspect, for example (16/9)/(4/3) ≈ 1.33 when both fields of view match.
        float fullWidth = fullHeight * mainCamera.aspect;

        // These ratios scale coordinates relative to the origin of the chosen space, not relative
        // to the camera.
        float yDelta = fullHeight / neededHeight;
        float xDelta = fullWidth / neededWidth;

        Vector3 pos = IsLocalPosition ? transform.localPosition : transform.position;

        if (X)
        {
            pos.x = pos.x * xDelta;
        }

        if (Y)
        {
            pos.y = pos.y * yDelta;
        }

        if (Z)
        {
            pos.z = pos.z * CameraResolutionManager.Instance.CurrentAspectRatioDelta;
        }

        if (IsLocalPosition)
        {
            transform.localPosition = pos;
        }
        else
        {
            transform.position = pos;
        }

        // Runs once; the component removes itself so that a later Start cannot rescale again.
        Destroy(this);
    }
}
