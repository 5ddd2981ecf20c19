/*
 * A popup that fades in through its GUIFader before running the base popup show. On close it fades
 * out, releases modal input and resets the dark background to none.
 */
using System.Collections;
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
public class FadingPopup : Popup
{
    protected GUIFader _guiFader;

    protected override void Awake()
    {
        base.Awake();

        _guiFader = GetComponent<GUIFader>();
    }

    /// <summary>
    /// Closes the popup if it is open.
    /// </summary>
    protected override bool GotCloseEvent()
    {
        // Returns true only when the event closed an open popup.
        if (!IsOpen)
        {
            return false;
        }

        Close();

        return true;
    }

    /// <summary>
    /// Does nothing if the popup is already open. An inactive object is activated and given a frame
    /// before the fade, and the base Show starts after the fade-in finishes without being awaited.
    /// </summary>
    public virtual IEnumerator Show(bool disableInput, float showTime = -1, System.Action callback = null)
    {
        if (IsOpen)
        {
            yield break;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);

            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(_guiFader.FadeIn(callback));

        StartCoroutine(base.Show(disableInput, showTime));
    }

    public virtual void Close(System.Action callback = null)
    {
        if (!IsOpen)
        {
            return;
        }

        ForceClose(callback);
    }

    /// <summary>
    /// Skips the open check that Close makes. The background reset runs as a coroutine on a helper
    /// object rather than on this popup.
    /// </summary>
    public void ForceClose(System.Action callback = null)
    {
        _guiFader.FadeOut(callback);

        JellyServiceLocator.InputManager.ClearModal();

        base.Close();

        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
