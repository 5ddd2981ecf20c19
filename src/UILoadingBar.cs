using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prelogin loading bar: a fill image for the progress and a text line under it.
/// </summary>
public class UILoadingBar : MonoBehaviour
{
    [SerializeField] private Image _fill;
    [SerializeField] private Text _text;

    public float Progress { get; private set; }

    public void UpdateProgress(float progress, bool animate)
    {
        Progress = Mathf.Clamp01(progress);
        if (_fill != null)
            _fill.fillAmount = Progress;
        Debugger.Log(string.Format("Loading {0:0}%", Progress * 100f));
    }

    public void UpdateText(string text)
    {
        if (_text != null)
            _text.text = text;
        Debugger.Log("Loading: " + text);
    }
}
