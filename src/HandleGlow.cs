using UnityEngine;

/// <summary>
/// The glow on the slot machine's handle that invites a pull while tokens remain.
/// </summary>
public class HandleGlow : MonoBehaviour
{
    public void SetHandleGlowVisibility(bool visible)
    {
        var glow = GetComponent<Renderer>();
        if (glow != null)
        {
            glow.enabled = visible;
        }
    }
}
