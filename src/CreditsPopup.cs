/*
 * Shows the credits popup, filling in the build version and, when a login response exists, the
 * user's key, and opens the studio page on request. Show and ShowWebPlayer both activate the
 * object, ask UguiDarkBackgrounds for the popup background and take the uGUI-only input lock into
 * _inputLock. Show then starts the base Show, while ShowWebPlayer goes through BaseShow and
 * WebPlayerBaseBaseShow instead. Close and WebPlayerClose both release _inputLock, so each show
 * should be followed by one close before the next show overwrites the field.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using UnityEngine;
using UnityEngine.UI;

public class CreditsPopup : FadingPopup
{
    public Text Version;

    public GameObject Link;

    public InputField UserId;

    private PirateKings.Input.InputLockObject _inputLock;

    /// <summary>
    /// Built once and reused, so every show locks input with the same UGuiOnly request.
    /// </summary>
    private readonly PirateKings.Input.InputLockRequest _inputLockRequest = new PirateKings.Input.InputLockRequest(PirateKings.Input.InputMode.UGuiOnly, "CreditsPopup", "showing credits popup", false);

    protected void Start()
    {
        Version.text = PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersion;
        // UserId may be left unassigned; without a login response the field keeps whatever text it
        // already had.
        if (LoginResponseContainer.LoginResponse != null && UserId != null)
        {
            UserId.text = LoginResponseContainer.LoginResponse.Key;
        }

        // Turned off so the DarkBackgrounds calls in WebPlayerBaseBaseShow and WebPlayerClose are
        // skipped; this popup drives its background through UguiDarkBackgrounds instead.
        AffectsGUIBackground = false;
    }

    public override void Close()
    {
        base.Close(null);
        // Started on the helper object rather than on this component, so the coroutine does not
        // depend on this popup's GameObject staying active.
        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    public void OpenWebsite()
    {
        ExternalLinkManager.OpenStudioPage();
    }

    /// <summary>
    /// Empty override: the base modal setup that WebPlayerBaseBaseShow calls is skipped for this
    /// popup.
    /// </summary>
    protected override void SetModals()
    {
        return;
    }

    public IEnumerator ShowWebPlayer(bool disableInput, float showTime = -1, Action callback = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            // After activating, waits until the end of the frame before requesting the background
            // and the lock.
            yield return new WaitForEndOfFrame();
        }

        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground));
        _inputLock = JellyServiceLocator.InputManager.LockInput(_inputLockRequest);

        yield return StartCoroutine(BaseShow(disableInput, showTime, callback));
    }

    private IEnumerator BaseShow(bool disableInput, float showTime = -1, Action callback = null)
    {
        // A second show while open returns here, after ShowWebPlayer has already requested the
        // background and taken a new lock.
        if (IsOpen)
        {
            yield break;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // The callback is handed to FadeIn, so it runs when the fade-in completes; opening state
        // is then set without waiting.
        yield return StartCoroutine(_guiFader.FadeIn(callback));
        StartCoroutine(WebPlayerBaseBaseShow(disableInput, showTime));
    }

    private IEnumerator WebPlayerBaseBaseShow(bool disableInput, float showTime = -1, Action callback = null)
    {
        _disableInput = disableInput;
        IsOpen = true;
        if (_disableInput)
        {
            // Kept apart from the uGUI lock in _inputLock; Popup.Close releases it.
            _lockObject = JellyServiceLocator.InputManager.LockInput(new PirateKings.Input.InputLockRequest(PirateKings.Input.InputMode.None, name, "Show popup", false));
        }

        if (AffectsGUIBackground)
        {
            ShowDarkBackground();
        }

        SetModals();

        // The default of -1 keeps the popup open until it is closed; a showTime of 3 schedules
        // WebPlayerClose after 3 seconds through Invoke by method name, so renaming that method
        // stops the timer.
        if (showTime > 0)
        {
            Invoke("WebPlayerClose", showTime);
        }

        yield break;
    }

    private void WebPlayerClose()
    {
        // A bare Close() here would bind to FadingPopup.Close(Action), not to this class's override.
        base.Close(null);
        IsOpen = false;
        if (AffectsGUIBackground)
        {
            DarkBackgrounds.Instance.Close(BackgroundType);
        }

        JellyServiceLocator.InputManager.ClearModal();
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    /// <summary>
    /// Does not wait for the base Show, so this coroutine ends as soon as that base coroutine has
    /// been started.
    /// </summary>
    public override IEnumerator Show(bool disableInput, float showTime = -1, Action callback = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground));
        _inputLock = JellyServiceLocator.InputManager.LockInput(_inputLockRequest);

        BaseShowCaller(disableInput, showTime, callback);
    }

    /// <summary>
    /// Runs the base Show as a separate coroutine on this component.
    /// </summary>
    private void BaseShowCaller(bool disableInput, float showTime, Action callback)
    {
        StartCoroutine(base.Show(disableInput, showTime, callback));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
