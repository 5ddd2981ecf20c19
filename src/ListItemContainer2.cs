/// <summary>
/// The newer legacy list: the same list, with the finger movement past which a touch on an item
/// becomes a scroll.
/// </summary>
public class ListItemContainer2 : ListItemContainer
{
    public const float MinPointerDeltaToScroll = 10f;
}
