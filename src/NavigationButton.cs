using UnityEngine;

/// <summary>
/// An arrow button that leads to another part of the game (slot machine, wheel, island, map): shown
/// at a place pointing one way, scaled in and out by its GUIScaler.
/// </summary>
public class NavigationButton : UIButton
{
    public enum Directions
    {
        Up,
        Down,
        Left,
        Right,
    }

    /// <summary>
    /// Kept for the listeners the GUI registers; the engine's null rule already clears destroyed
    /// references.
    /// </summary>
    public event System.Action OnDestroy;

    public GUIScaler GuiScaler
    {
        get { return GetComponent<GUIScaler>(); }
    }

    public void Show(Directions direction, Vector3 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
        Debug.Log("Navigation button shown: " + name + " (" + direction + ")");
        var scaler = GuiScaler;
        if (scaler != null && !scaler.IsVisible)
        {
            StartCoroutine(scaler.Show());
        }
    }

    public void Hide()
    {
        var scaler = GuiScaler;
        if (scaler != null && scaler.IsVisible)
        {
            scaler.Hide();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
