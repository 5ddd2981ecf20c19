/*
 * Base class for popups. It hooks the Android close event to the abstract GotCloseEvent and
 * unhooks it in OnDestroy. Show marks the popup open and can optionally lock input, show the dark
 * background, set modal buttons and schedule an auto-close. Close undoes these steps in reverse.
 * Its unlock depends on the disableInput value from the last Show.
 */
using System.Collections;
using MideRel;
using PirateKings.Input;
using UnityEngine;

public abstract class Popup : MonoBehaviour
{
    protected tk2dSprite _sprite;
    protected bool _disableInput;

    [SerializeField]
    private int _backgroundSortingLayer;

    public UIButton CloseButton;
    public bool AffectsGUIBackground = true;

    public DarkBackgrounds.BackgroundType BackgroundType = DarkBackgrounds.BackgroundType.PopupBackground;

    protected InputLockObject _lockObject;

    private AndroidInputManager AndroidInput
    {
        get { return JellyServiceLocator.AndroidInput; }
    }

    public bool IsOpen { get; protected set; }

    protected virtual void Awake()
    {
        _sprite = GetComponent<tk2dSprite>();

        // Removing the handler before adding it keeps one subscription per popup even if Awake
        // runs again.
        AndroidInput.OnClosePopup -= GotCloseEvent;
        AndroidInput.OnClosePopup += GotCloseEvent;
    }

    protected abstract bool GotCloseEvent();

    protected virtual void SetModals()
    {
        if (CloseButton != null)
            JellyServiceLocator.InputManager.SetModal(CloseButton.gameObject);
    }

    public virtual IEnumerator Show(bool disableInput, float showTime = -1)
    {
        _disableInput = disableInput;
        IsOpen = true;

        if (_disableInput)
            _lockObject = JellyServiceLocator.InputManager.LockInput
                (new InputLockRequest(InputMode.None, name, "Show popup"));

        if (AffectsGUIBackground)
            ShowDarkBackground();

        SetModals();

        // With the default showTime of -1, or any value of 0 or less, nothing is scheduled.
        // Otherwise Close is invoked by name after that many seconds.
        if (showTime > 0)
            Invoke("Close", showTime);

        yield break;
    }

    protected virtual void ShowDarkBackground()
    {
        JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Show(BackgroundType, _backgroundSortingLayer);
    }

    public virtual void Close()
    {
        IsOpen = false;
        // Cancels any pending auto-close, so a manual close does not run Close a second time
        // later.
        CancelInvoke("Close");

        if (AffectsGUIBackground)
            JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(BackgroundType);

        JellyServiceLocator.InputManager.ClearModal();

        // Unlocks only when Show locked input; _lockObject is the lock taken by that Show.
        if (_disableInput)
            JellyServiceLocator.InputManager.UnlockInput(_lockObject);
    }

    public virtual void OnDestroy()
    {
        AndroidInput.OnClosePopup -= GotCloseEvent;
    }
}
