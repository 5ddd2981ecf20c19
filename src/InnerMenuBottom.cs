/*
 * Places this object once at y = -(screen extents height - YOffset), e.g. 768 and 100 give -668,
 * then removes this component.
 */
using UnityEngine;

public class InnerMenuBottom : MonoBehaviour
{
    public float YOffset = 100.0f;

    private  void Start()
    {
        var position = this.transform.localPosition;
        position.y = -(tk2dCamera.Instance.ScreenExtents.height - YOffset);
        this.transform.localPosition = position;
        Destroy(this);
    }
}
