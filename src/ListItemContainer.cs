using UnityEngine;

/// <summary>
/// A legacy scrollable list: scrolls Content by the top menu's drag.
/// </summary>
public class ListItemContainer : MonoBehaviour, IListItemContainer
{
    public Transform Content;

    private float _scroll;

    private Transform ContentRoot
    {
        get { return Content != null ? Content : transform; }
    }

    public void UpdateScroll(float deltaY, bool clamped)
    {
        _scroll += deltaY;
        if (clamped)
        {
            _scroll = 0;
        }

        var position = ContentRoot.localPosition;
        ContentRoot.localPosition = new Vector3(position.x, _scroll, position.z);
    }

    public void ScrollRelease()
    {
        UpdateScroll(0, true);
    }
}
