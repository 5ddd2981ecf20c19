using UnityEngine;

/// <summary>
/// The daily bonus corner of the world (slot machine and treasure chest); it shows or hides its
/// sand dust and fades in or out as the camera arrives or leaves.
/// </summary>
public class DailySpin : JellySingleton<DailySpin, DailySpin>
{
    public GameObject Dust;

    public bool IsDustVisible { get; private set; }
    public bool IsVisible { get; private set; }

    public void SetDustVisibility(bool visible)
    {
        IsDustVisible = visible;
        if (Dust != null)
        {
            Dust.SetActive(visible);
        }
    }

    public void AnimateVisibility(bool visible)
    {
        IsVisible = visible;
    }
}
