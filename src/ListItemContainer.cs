using UnityEngine;

/// <summary>
/// A legacy list in the top menu. The menu's drag always comes clamped (its content has no height),
/// so Content is held at the top.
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
