/*
 * Shows a paytable popup with eight prize rows whose amounts and layout depend on whether the
 * player is logged in to Facebook. Showing activates the object if needed, marks the pay table as
 * opened for analytics, starts the base show and sets the popup background through the
 * dark-background singleton. Closing, through either Close overload or a close event while open,
 * restores the camera, token countdown and main GUI, closes the base popup and clears the
 * background. The web-player path repeats the show steps locally: fade in, then open state, an
 * optional input lock, modals and a timed close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using UnityEngine;

public class PaytablePopup : FadingPopup
{
    /// <summary>
    /// Formats a prize as dollars with group separators, e.g. 5000000 becomes "$5,000,000" in an
    /// en-US culture.
    /// </summary>
    private const string TEXT_FORMAT = "${0:N0}";

    /// <summary>
    /// Rows shown without a Facebook login; the logged-in branch shows each row at double these
    /// values.
    /// </summary>
    private const int Prize1 = 5000000;
    private const int Prize2 = 750000;
    private const int Prize3 = 500000;
    private const int Prize4 = 250000;
    private const int Prize5 = 100000;
    private const int Prize6 = 50000;
    private const int Prize7 = 25000;
    private const int Prize8 = 10000;

	/// <summary>
	/// Optional; when assigned, its cheat buttons join the modal set in SetModals.
	/// </summary>
	[SerializeField] private PaytableCheat _paytableCheat;

    public Transform ContentContainer;
    public Transform ChestMessage;
    public GameObject FacebookButton;
    public GameObject FacebookBanner;

    public exSpriteFont Text1;
    public exSpriteFont Text2;
    public exSpriteFont Text3;
    public exSpriteFont Text4;
    public exSpriteFont Text5;
    public exSpriteFont Text6;
    public exSpriteFont Text7;
    public exSpriteFont Text8;

    /// <summary>
    /// Local positions for the content block and chest message; the Connected variants are used
    /// when logged in to Facebook.
    /// </summary>
    public Vector3 ContentPosition = new Vector3(0, 18.16943f, 0);
    public Vector3 ContentPositionConnected = new Vector3(0, -6.076172f, 0);
    public Vector3 ChestMessagePosition = new Vector3(-174.9917f, -260.0557f, -1);
    public Vector3 ChestMessagePositionConnected = new Vector3(-174.9917f, -277.9585f, -1);

    protected void Start()
    {
        // Content is built only here, so a later login change is not shown until a new instance
        // starts.
        UpdateContent();
        // With this false, the web-player show below skips ShowDarkBackground, and the background
        // comes from UguiDarkBackgrounds instead.
        AffectsGUIBackground = false;
    }

    protected override bool GotCloseEvent()
    {
        // Returning false tells the caller the close event was not handled while the popup is
        // closed.
        if (!IsOpen)
        {
            return false;
        }
        InnerClose();
        return true;
    }

    private void InnerClose()
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.PaytableZoom);
        JellySingletonHolder<CameraManager, CameraManager>.Instance.MoveCameraToPosition(Vector3.zero, false);
        StartCoroutine(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Show());
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);
        base.Close(null);
        // Started on the helper object rather than this popup, because Unity cannot start
        // coroutines on an inactive GameObject.
        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance
                .SetBackground(UguiDarkBackgrounds.BackgroundType.None));
    }
    
    public override void Close()
    {
        InnerClose();
    }

    /// <summary>
    /// Both Close overloads route to InnerClose, and the callback argument is never used.
    /// </summary>
    public override void Close(Action callback = null)
    {
        InnerClose();
    }

    protected override void SetModals()
    {
        var modals = new List<GameObject>
        {
            CloseButton.gameObject,
            FacebookButton.gameObject,
        };

        // The cheat component is optional, so its buttons are added only when one is assigned.
        if (_paytableCheat != null)
        {
            modals.AddRange(_paytableCheat.CheatButtons);
        }
        
        JellyServiceLocator.InputManager.SetModal(modals.ToArray());
    }

    private void UpdateContent()
    {
        if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            FacebookButton.gameObject.SetActive(false);
            FacebookBanner.SetActive(false);
            // Logged-in row 1: 10000000, which is twice Prize1. The other rows are doubled the
            // same way, partly through the next larger Prize constant, e.g. row 4 uses Prize3 =
            // 500000, which is twice Prize4.
            Text1.text = string.Format(TEXT_FORMAT, 10000000);
            Text2.text = string.Format(TEXT_FORMAT, 1500000);
            Text3.text = string.Format(TEXT_FORMAT, 1000000);
            Text4.text = string.Format(TEXT_FORMAT, Prize3);
            Text5.text = string.Format(TEXT_FORMAT, 200000);
            Text6.text = string.Format(TEXT_FORMAT, Prize5);
            Text7.text = string.Format(TEXT_FORMAT, Prize6);
            Text8.text = string.Format(TEXT_FORMAT, 20000);

            ContentContainer.localPosition = ContentPositionConnected;
            ChestMessage.localPosition = ChestMessagePositionConnected;                        
        }
        else
        {
            FacebookButton.gameObject.SetActive(true);
            FacebookBanner.SetActive(true);

            Text1.text = string.Format(TEXT_FORMAT, Prize1);
            Text2.text = string.Format(TEXT_FORMAT, Prize2);
            Text3.text = string.Format(TEXT_FORMAT, Prize3);
            Text4.text = string.Format(TEXT_FORMAT, Prize4);
            Text5.text = string.Format(TEXT_FORMAT, Prize5);
            Text6.text = string.Format(TEXT_FORMAT, Prize6);
            Text7.text = string.Format(TEXT_FORMAT, Prize7);
            Text8.text = string.Format(TEXT_FORMAT, Prize8);

            ContentContainer.localPosition = ContentPosition;
            ChestMessage.localPosition = ChestMessagePosition;           
        }


        // The commits sit after the branch, so both paths share them.
        Text1.Commit();
        Text2.Commit();
        Text3.Commit();
        Text4.Commit();
        Text5.Commit();
        Text6.Commit();
        Text7.Commit();
        Text8.Commit();
    }

    public override IEnumerator Show(bool disableInput, float showTime = -1, Action callback = null)
    {
        // An inactive popup is activated first and given a frame before the base show starts.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        AnalyticsManager.DailyBounsOpenPayTable = true;

        // The base show is started, not awaited, so the background change below begins in the same
        // frame.
        StartCoroutine(base.Show(disableInput, showTime, callback));
        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance
                .SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground));
    }

    #region WebPlayer Specific Code
    /// <summary>
    /// Same entry steps as Show, but it runs the local BaseShow instead of the base class show.
    /// </summary>
    public IEnumerator ShowWebPlayer(bool disableInput, float showTime = -1, Action callback = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        AnalyticsManager.DailyBounsOpenPayTable = true;

        StartCoroutine(BaseShow(disableInput, showTime, callback));
        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance
                .SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground));
    }

    private IEnumerator BaseShow(bool disableInput, float showTime = -1, Action callback = null)
    {
        // Opening while already open does nothing.
        if (IsOpen)
        {
            yield break;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // Waits for the fade-in to finish before setting the open state. The callback goes to the
        // fader, not to the next step.
        yield return StartCoroutine(_guiFader.FadeIn(callback));
        StartCoroutine(WebPlayerBaseBaseShow(disableInput, showTime));
    }

    private IEnumerator WebPlayerBaseBaseShow(bool disableInput, float showTime = -1, Action callback = null)
    {
        _disableInput = disableInput;
        // IsOpen is set before modals are applied, so a close event arriving afterwards is handled
        // by GotCloseEvent.
        IsOpen = true;
        if (_disableInput)
        {
            _lockObject = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Show popup"));
        }

        if (AffectsGUIBackground)
        {
            ShowDarkBackground();
        }

        SetModals();

        if (showTime > 0)
        {
            // Invoke looks the method up by name on this component after showTime seconds, so the
            // string must match that method's name. A showTime of zero or below schedules nothing.
            Invoke("WebPlayerClose", showTime);
        }
        yield break;
    }
    #endregion

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
