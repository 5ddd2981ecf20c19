using UnityEngine;

/// <summary>
/// Finds what lies under the mouse (or a screen point) by a physics ray from a camera.
/// </summary>
public static class MouseHelper
{
    public static GameObject GetMouseRaycastHitGameObject(Camera camera, int layerMask)
    {
        return GetRaycastHitGameObject(Input.mousePosition, camera, layerMask);
    }

    /// <summary>
    /// The game object of the first collider hit, or null when nothing (or no camera) is there.
    /// </summary>
    public static GameObject GetRaycastHitGameObject(Vector3 screenPosition, Camera camera, int layerMask)
    {
        RaycastHit hit;
        if (camera != null && Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, layerMask) && hit.collider != null)
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    /// <summary>
    /// The world point hit under the mouse through the main camera, or Vector3.zero for no hit.
    /// </summary>
    public static Vector3 GetMouseRaycastPoint()
    {
        var camera = Camera.main;
        RaycastHit hit;
        if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
        {
            return hit.point;
        }
        return Vector3.zero;
    }
}
