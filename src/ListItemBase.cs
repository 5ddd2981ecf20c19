using UnityEngine;

/// <summary>
/// One row of a legacy list: filled from its data object, and as tall as its background.
/// </summary>
public abstract class ListItemBase : MonoBehaviour
{
    protected Bounds _bounds;

    public virtual float Height
    {
        get { return _bounds.size.y; }
    }

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
    }

    public abstract void Populate(int index, object toPopulate);
}
