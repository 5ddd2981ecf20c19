using System;
using System.Collections.Generic;

/// <summary>
/// The layout of one island level, read from the island bundle's JSON: where each item stands at
/// each of its levels.
/// </summary>
[Serializable]
public class IslandData
{
    public int Level;
    public List<IslandItemPosition> ItemPositions = new List<IslandItemPosition>();

    /// <summary>
    /// The placement of the item at the level, or null when the layout has none.
    /// </summary>
    public IslandItemPosition GetItemPosition(IslandItemType type, int level)
    {
        if (ItemPositions == null)
        {
            return null;
        }
        foreach (var position in ItemPositions)
        {
            if (position != null && position.Type == type && position.Level == level)
            {
                return position;
            }
        }
        return null;
    }
}
