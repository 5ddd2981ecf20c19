using UnityEngine;

/// <summary>
/// The daily bonus corner of the world (slot machine and treasure chest); it shows or hides its
/// sand dust.
/// </summary>
public class DailySpin : JellySingleton<DailySpin, DailySpin>
{
    public GameObject Dust;

    public void SetDustVisibility(bool visible)
    {
        if (Dust != null)
        {
            Dust.SetActive(visible);
        }
    }

    public void AnimateVisibility(bool visible)
    {
    }
}
