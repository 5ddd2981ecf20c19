/// <summary>
/// A scrollable list in the legacy top menu, scrolled by the menu's drag.
/// </summary>
public interface IListItemContainer
{
    /// <summary>Moves the list by a screen-space delta; clamped keeps it within its items.</summary>
    void UpdateScroll(float deltaY, bool clamped);

    void ScrollRelease();
}
