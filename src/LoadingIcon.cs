using UnityEngine;

/// <summary>
/// The spinning icon shown while an island or a screen loads, with an optional percentage.
/// </summary>
public class LoadingIcon : MonoBehaviour
{
    private static LoadingIcon _instance;

    [SerializeField] private GameObject _icon;
    [SerializeField] private UnityEngine.UI.Text _percentText;

    public static LoadingIcon Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<LoadingIcon>();
            return _instance;
        }
    }

    public void Show()
    {
        if (_icon != null)
            _icon.SetActive(true);
    }

    /// <summary>
    /// Shows the icon at a point of the interface, such as above the cannon while an island loads.
    /// </summary>
    public void Show(Vector3 guiPosition)
    {
        if (_icon != null)
            _icon.transform.position = guiPosition;
        Show();
    }

    public void ShowPercent(float progress)
    {
        Show();
        if (_percentText != null)
            _percentText.text = string.Format("{0:0}%", progress * 100f);
    }

    public void Hide()
    {
        if (_icon != null)
            _icon.SetActive(false);
    }
}
