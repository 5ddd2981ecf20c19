using System.Collections.Generic;
using MideRel;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Corrects transform position to be always in right spot according to the aspect & resolution.
/// </summary>
public class AspectPositionCorrection : MonoBehaviour
{
    /// <summary>
    /// Array of Positions going according to <code>ResolutionType</code> enum.
    /// </summary>
    public List<Vector3> FixedPositions;

    /// <summary>
    /// Corrects local position of the object.
    /// </summary>
    public bool IsLocalPosition = true;

    /// <summary>
    /// The values double as indexes into FixedPositions, so that list needs one entry per
    /// non-negative value.
    /// </summary>
    public enum ResoultionType
    {
        Undetected = -1,

        iPhone4 = 0,
        iPhone5,
    }

    private static readonly Vector2 iPhone4Res = new Vector2(640, 960);
    private static readonly Vector2 iPhone5Res = new Vector2(640, 1136);

    void Awake()
    {
        ResoultionType detectedRes = DetectResolution();

        // Vector3.zero means "no override" for that resolution, so the world origin cannot be used
        // as a fixed position.
        if (detectedRes != ResoultionType.Undetected && FixedPositions[(int) detectedRes] != Vector3.zero)
        {
            if (IsLocalPosition)
            {
                transform.localPosition = FixedPositions[(int) detectedRes];
            }
            else
            {
                transform.position = FixedPositions[(int) detectedRes];
            }
        }

        // One-shot placement: later screen changes are not applied.
        Destroy(this);
    }

    public static ResoultionType DetectResolution()
    {
        if (CompareResolution(iPhone4Res))
        {
            return ResoultionType.iPhone4;
        }
        // Only the aspect ratio is compared, so any screen with 2:3 or 640:1136 proportions
        // matches, whatever its pixel size.
        if (CompareResolution(iPhone5Res))
        {
            return ResoultionType.iPhone5;
        }

        return ResoultionType.Undetected;
    }

    private static bool CompareResolution(Vector2 resolution)
    {
        // Width divided by height, so these portrait values match only in portrait orientation.
        return Mathf.Approximately(resolution.x / resolution.y, (float) Screen.width / (float) Screen.height);
    }
}
