using UnityEngine;

/// <summary>
/// The Cash King's avatar on the raid screen: shown over the islands, then moved up to the top bar.
/// </summary>
public class StealTalviVoAvatar : JellySingleton<StealTalviVoAvatar, StealTalviVoAvatar>
{
    public Vector3 TopBarPosition;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Places the avatar on the top bar (at once: no movement is played here).
    /// </summary>
    public void MoveToTopBar(bool animate)
    {
        gameObject.SetActive(true);
        transform.localPosition = TopBarPosition;
    }

    public void PinToTopMenu()
    {
    }
}
