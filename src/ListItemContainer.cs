using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A legacy scrollable list: makes one ItemPrefab copy per data object under Content, stacked
/// downwards by item height, and scrolls Content by the top menu's drag.
/// </summary>
public class ListItemContainer : MonoBehaviour, IListItemContainer
{
    public ListItemBase ItemPrefab;
    public Transform Content;

    private readonly List<ListItemBase> _items = new List<ListItemBase>();
    private float _contentHeight;
    private float _scroll;

    private Transform ContentRoot
    {
        get { return Content != null ? Content : transform; }
    }

    /// <summary>Rebuilds the list from the data; each item gets its index and data object.</summary>
    public virtual void Populate(IList<object> data)
    {
        foreach (var item in _items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }

        _items.Clear();
        _contentHeight = 0;
        _scroll = 0;
        for (var i = 0; i < data.Count; i++)
        {
            var item = Instantiate(ItemPrefab, ContentRoot);
            item.transform.localPosition = new Vector3(0, -_contentHeight, 0);
            item.Populate(i, data[i]);
            _contentHeight += item.Height;
            _items.Add(item);
        }

        ContentRoot.localPosition = Vector3.zero;
    }

    public void UpdateScroll(float deltaY, bool clamped)
    {
        _scroll += deltaY;
        if (clamped)
        {
            _scroll = Mathf.Clamp(_scroll, 0, Mathf.Max(0, _contentHeight));
        }

        var position = ContentRoot.localPosition;
        ContentRoot.localPosition = new Vector3(position.x, _scroll, position.z);
    }

    public void ScrollRelease()
    {
        UpdateScroll(0, true);
    }
}
