/// <summary>
/// The invite popup's row prefab as GUIManager names it: the invite row, InviteItem.
/// </summary>
public class InviteListItem : InviteItem
{
}
