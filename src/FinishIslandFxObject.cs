/*
 * A singleton effect that hides itself on Start and scales in through GUIScaler when shown.
 */
using System.Collections;
using MideRel;
using UnityEngine;

/// <summary>
///     Component that scales in the finish island effect.
/// </summary>
[RequireComponent(typeof(GUIScaler))]
public class FinishIslandFxObject : JellySingleton<FinishIslandFxObject, FinishIslandFxObject>
{
    private GUIScaler _guiScaler;

    private void Start()
    {
        _guiScaler = GetComponent<GUIScaler>();

        gameObject.SetActive(false);
    }

    public IEnumerator Show()
    {
        // Activates the object and waits a frame before starting the scale, which is not awaited,
        // so Show ends before the scaling does.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);

            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(_guiScaler.Show());
    }

    public void Hide()
    {
        _guiScaler.Hide();
    }

    public override void Init()
    {
    }
}
