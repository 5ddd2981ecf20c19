using UnityEngine;

/// <summary>
/// The Cash King's avatar on the raid screen: shown over the islands, then moved up to the top
/// bar, and pinned there once an island is chosen.
/// </summary>
public class StealTalviVoAvatar : JellySingleton<StealTalviVoAvatar, StealTalviVoAvatar>
{
    public Vector3 TopBarPosition;

    public bool IsOnTopBar { get; private set; }
    public bool IsPinned { get; private set; }

    public void Show()
    {
        gameObject.SetActive(true);
        IsOnTopBar = false;
        IsPinned = false;
    }

    /// <summary>
    /// Places the avatar on the top bar (at once: no movement is played here).
    /// </summary>
    public void MoveToTopBar(bool animate)
    {
        gameObject.SetActive(true);
        transform.localPosition = TopBarPosition;
        IsOnTopBar = true;
        IsPinned = false;
    }

    public void PinToTopMenu()
    {
        IsPinned = true;
    }
}
