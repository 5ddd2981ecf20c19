using System.Collections;

/// <summary>
/// The raid screen's top bar (pinned while the player picks one of the three islands).
/// </summary>
public class StealMenu : JellySingleton<StealMenu, StealMenu>, ITopMenuContentLegacy
{
    public IEnumerator Show()
    {
        yield return StartCoroutine(TopMenu.Instance.Show(this, null, false, null, true));
    }

    public void Hide()
    {
    }

    public void Reset()
    {
    }
}
