using UnityEngine;

/// <summary>
/// One item slot of an island (ships, animals, ...): its type, level and state, shown by a tk2d
/// sprite named after the type and level.
/// </summary>
public class ItemContainerBase : MonoBehaviour
{
    /// <summary>
    /// Empty: never built. Built: standing. Damaged: hit once. Destroyed: knocked down to level 0.
    /// </summary>
    public enum ItemState
    {
        Empty,
        Built,
        Damaged,
        Destroyed
    }

    public IslandItemType ItemType;
    public tk2dSprite Sprite;

    public int Level { get; private set; }
    public ItemState CurrentState { get; private set; }

    /// <summary>
    /// The middle of the item's sprite in world space (attack buttons are placed over it).
    /// </summary>
    public Vector3 MidPoint
    {
        get { return Sprite != null ? Sprite.GetBounds().center + Sprite.transform.position : transform.position; }
    }

    /// <summary>
    /// Sprite name of an item, e.g. "Ships_3", or "Ships_3_Damaged" for a damaged one.
    /// </summary>
    public static string GetItemName(IslandItemType type, int level, bool damaged)
    {
        return type + "_" + level + (damaged ? "_Damaged" : string.Empty);
    }

    public void SetItem(IslandItem item, Island.IslandType islandType, IslandItemPosition position)
    {
        Level = item.Level;
        if (item.Level > 0)
        {
            CurrentState = item.IsDamaged ? ItemState.Damaged : ItemState.Built;
        }
        else
        {
            CurrentState = item.IsDamaged ? ItemState.Destroyed : ItemState.Empty;
        }
        if (position != null)
        {
            transform.localPosition = position.Position;
            transform.localScale = Vector3.one * position.Scale;
        }
        if (Sprite != null)
        {
            Sprite.gameObject.SetActive(item.Level > 0);
            if (item.Level > 0)
            {
                Sprite.SetSprite(GetItemName(ItemType, item.Level, item.IsDamaged));
            }
        }
    }
}
