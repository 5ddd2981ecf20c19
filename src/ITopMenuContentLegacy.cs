/// <summary>
/// Content hosted in the legacy top menu (attack targets, raid bar, news); the menu resets and
/// hides it when it closes or switches.
/// </summary>
public interface ITopMenuContentLegacy
{
    void Reset();
    void Hide();
}
