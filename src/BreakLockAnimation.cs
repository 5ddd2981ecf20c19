using System.Collections;
using UnityEngine;

/// <summary>
/// The "break the lock!" prompt shown over the zoomed-in treasure chest.
/// </summary>
[RequireComponent(typeof(GUIFader))]
public class BreakLockAnimation : MonoBehaviour
{
    public bool IsShown { get; private set; }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        IsShown = true;
        Debug.Log("Tap the lock to break it!");
        yield return GetComponent<GUIFader>().FadeIn();
    }

    public void Hide()
    {
        if (!IsShown)
        {
            return;
        }
        IsShown = false;
        GetComponent<GUIFader>().FadeOut();
    }
}
