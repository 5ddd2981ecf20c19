/*
 * State of one island item, a damage flag and a level; it is serializable and its comparison only
 * tests for equality.
 */
using System;

[Serializable]
public class IslandItem : IComparable<IslandItem>
{
    public bool     IsDamaged;
    public int      Level;

    public IslandItem()
    {
    }

    public IslandItem(bool isDamaged, int level)
    {
        IsDamaged = isDamaged;
        Level     = level;
    }

    public int          CompareTo(IslandItem other)
    {
        // Returns 0 when the level and the damage flag both match and -1 otherwise, never 1, so it
        // gives no ordering; other must not be null.
        return (other.Level == Level && other.IsDamaged == IsDamaged) ? 0 : -1;
    }

    public override string  ToString()
    {
        return string.Format("IsDamaged: {0} Level: {1}", IsDamaged, Level);
    }
}
