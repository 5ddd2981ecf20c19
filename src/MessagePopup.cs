/*
 * Front controller for message popups. Show records the requested type, then either hands display
 * to a dedicated sub-popup for out of spins, out of cash or session expired, or runs its own path
 * of base show, fade-in, text commit and scale tween. The rating type also takes that path after
 * its sub-popup finishes. CurrentPopupType is set by Show and decides what ConfirmAction, Close
 * and OnFadedOut do. Initialize must run first, because it caches the layout that Reset restores.
 * Closing either passes the close to the matching sub-popup, or fades out, resets, fires the
 * callbacks and then shows queued popups or the Facebook connect prompt.
 */
using MideRel;
using System;
using System.Collections;
using PirateKings.GUI.Side_Menu.MessagePopups;
using UnityEngine;

/// <summary>
/// Initialize fetches ValueToTween with GetComponent and hooks its value callback, so this
/// attribute makes sure the component is there.
/// </summary>
[RequireComponent(typeof(ValueToTween))]
public class MessagePopup : Popup
{
    public enum PopupType
    {
        ConnectToFacebook = 0,
        FacebookConnected = 1,
        FacebookDisconnect = 2,
        FacebookInvite = 3,
        OutOfCash = 4,
        OutOfCashTheft = 5,
        OutOfSpins = 6,
        Rating = 7,
        GetIncentiveOffers = 8,
        SessionExpired = 9,
        GotVideoLimit = 10,
        AvatarReceived = 11,
        FB_FriendPermissions = 12,
        DuplicateAvatarReceived = 13,
        NoVideosAvailable = 14,
        RewardedVideo = 15,
        GetBottleIncentiveOffers30Used = 16
    }

    /// <summary>
    /// These are the sub-popups that Show delegates to. Initialize and Close deactivate all four,
    /// and Close forwards to the one that matches CurrentPopupType.
    /// </summary>
    [SerializeField] private OutOfSpinsMessagePopup _outOfSpinsMessagePopup;
    [SerializeField] private OutOfCashMessagePopup _outOfCashMessagePopup;
    [SerializeField] private RatingPopup _ratingPopup;
    [SerializeField] private SessionExpiredMessagePopup _sessionExpiredMessagePopup;

    public exSpriteFont Amount;
    public GameObject Beams;
    public exSpriteFont ButtonText;
    public DynamicButton CancelButton;
    public DynamicButton CloseBigButton;
    public DynamicButton ConfirmButton;
    public DynamicButton FacebookButton;
    public Vector3 CashAmountPosition;
    public Vector3 CashAmountScale;
    public Vector3 CashIconPosition;
    public Color CashOutlineColor;
    public Color CashTextBotColor;
    public Color CashTextTopColor;
    public tk2dSprite FacebookBanner;
    public GameObject FacebookIcons;
    public exSpriteFont FbConnectWinAmount;
    public GUIFader FadingObject;
    public tk2dSprite Icon;
    public GameObject LimitedOffer;
    public UIButton PurchaseButton;
    public GameObject PurchaseContainer;
    public GameObject RatingPopup;
    public FinishIslandPopup FinishIslandPopup;
    public Vector3 SpinAmountPosition;
    public Vector3 SpinAmountScale;
    public Vector3 SpinIconPosition;
    public Vector3 OutOfCashTheftIconPosition;
    public Vector3 OutOfCashTheftTextPosition;
    public Vector3 OutOfCashTheftTitlePosition;
    public exBitmapFont OutOfCashTheftTitleFont;
    public exBitmapFont OutOfCashTheftTextFont;
    public Vector3 OutOfCashTheftButtonPosition;
    public Vector3 OutOfCashTheftButtonScale;
    public Color SpinOutlineColor;
    public Color SpinTextColor;
    public exSpriteFont SpinWaitTime;
    public tk2dSprite SuccessBanner;
    public exSpriteFont Text;
    public exSpriteFont Title;
    public Vector3 TitlePositionWithBanner;

    /// <summary>
    /// This layout is captured once in Initialize, and Reset writes it back so that per-type
    /// changes do not carry into the next popup.
    /// </summary>
    private Vector3 _initialBigCloseButtonPosition;
    private Vector3 _initialBigCloseButtonScale;
    private Vector3 _initialTitlePosition;
    private Vector3 _initialTextPosition;
    private exBitmapFont _initialTextFont;
    private exBitmapFont _initialTitleFont;


    /// <summary>
    /// The tween overwrites only x and y of this scale, so z keeps the value the transform had in
    /// Initialize.
    /// </summary>
    private Vector3 _currentScale;
    private ValueToTween _scalingTween;
    private Transform _transform;

    /// <summary>
    /// Update turns the beams around z at this many degrees per second; at 5, a full turn takes 72
    /// seconds.
    /// </summary>
    public float BeamRotationSpeed = 5f;
    private Transform _beamsTranform;
    private readonly Vector3 _buttonScaleBig = new Vector3(1.2f, 1.2f);
    private readonly Vector2 _connectedFontSize = new Vector2(0.9f, 0.9f);
    private readonly Vector2 _tryAgainTextScale = new Vector2(0.7f, 0.7f);
    public Vector3 TitleConnectedScale = new Vector3(0.8f, 0.8f, 0.8f);
    public float TitleSizeBig = 1f;
    public float TitleSizeMedium = 0.8f;
    public float TitleSizeSmall = 0.6f;
    public float TitleConterYOffset = 73;
    /// <summary>
    /// Only Show sets this, and ConfirmAction, Close and OnFadedOut read it, so they act on the
    /// last type shown.
    /// </summary>
    public PopupType CurrentPopupType { get; private set; }

    /// <summary>
    /// Must run before Show or Reset. It captures the starting layout, wires the scale tween
    /// callback, and leaves the popup and every sub-popup inactive.
    /// </summary>
    public void Initialize()
    {
        _initialBigCloseButtonPosition = CloseBigButton.transform.localPosition;
        _initialBigCloseButtonScale = CloseBigButton.transform.localScale;
        _initialTitlePosition = Title.transform.localPosition;
        _initialTextPosition = Text.transform.localPosition;
        _initialTextFont = Text.fontInfo;
        _initialTitleFont = Title.fontInfo;

        _transform = transform;
        _currentScale = _transform.localScale;

        _scalingTween = GetComponent<ValueToTween>();
        _scalingTween.OnValueChanged = OnScaleTweenValueChanged;
        _beamsTranform = Beams.transform;

        // N0 formats with group separators and no decimals, so a bonus of 50000 shows as +50,000
        // under a culture that groups with commas.
        FbConnectWinAmount.text = string.Format("+{0}",
            LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus.ToString("N0"));
        ConfirmButton.Initialize();
        CancelButton.Initialize();
        Reset();

        _outOfSpinsMessagePopup.gameObject.SetActive(false);
        _outOfCashMessagePopup.gameObject.SetActive(false);
        _ratingPopup.gameObject.SetActive(false);
        _sessionExpiredMessagePopup.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The tween callback writes the same value to x and y, so the popup scales evenly in the
    /// plane.
    /// </summary>
    private void OnScaleTweenValueChanged(float currentValue)
    {
        _currentScale.x = _currentScale.y = currentValue;
        _transform.localScale = _currentScale;
    }

    /// <summary>
    /// Puts back the cached fonts and positions and returns visibility to its default: title and
    /// text shown, every banner, button, icon and container hidden. Each SetActive call is skipped
    /// when the object is already in the target state.
    /// </summary>
    private void Reset()
    {
        Text.fontInfo = _initialTextFont;
        Title.fontInfo = _initialTitleFont;
        Title.transform.localPosition = _initialTitlePosition;
        Title.scale = Vector3.one;
        Text.transform.localPosition = _initialTextPosition;

        CloseBigButton.transform.localPosition = _initialBigCloseButtonPosition;
        CloseBigButton.transform.localScale = _initialBigCloseButtonScale;

        if (SuccessBanner.gameObject.activeSelf)
            SuccessBanner.gameObject.SetActive(false);
        if (!Title.gameObject.activeSelf)
            Title.gameObject.SetActive(true);

        if (FacebookBanner.gameObject.activeSelf)
            FacebookBanner.gameObject.SetActive(false);
        if (Beams.gameObject.activeSelf)
            Beams.SetActive(false);
        if (FacebookIcons.gameObject.activeSelf)
            FacebookIcons.gameObject.SetActive(false);

        if (ConfirmButton.gameObject.activeSelf)
            ConfirmButton.gameObject.SetActive(false);
        if (FacebookButton.gameObject.activeSelf)
            FacebookButton.gameObject.SetActive(false);
        if (CancelButton.gameObject.activeSelf)
            CancelButton.gameObject.SetActive(false);

        if (!Text.gameObject.activeSelf)
            Text.gameObject.SetActive(true);
        if (PurchaseContainer.activeSelf)
            PurchaseContainer.SetActive(false);

        if (LimitedOffer.activeSelf)
            LimitedOffer.SetActive(false);
        if (Amount.gameObject.activeSelf)
            Amount.gameObject.SetActive(false);
        if (SpinWaitTime.gameObject.activeSelf)
            SpinWaitTime.gameObject.SetActive(false);
        if (Icon.gameObject.activeSelf)
            Icon.gameObject.SetActive(false);
        if (RatingPopup.activeSelf)
            RatingPopup.SetActive(false);
        if (FinishIslandPopup.gameObject.activeSelf)
            FinishIslandPopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the generic path of Show reaches this.
    /// </summary>
    private void SetMessageType(PopupType popupType, params object[] param)
    {
        CloseBigButton.gameObject.SetActive(false);

        switch (popupType)
        {
            case PopupType.OutOfSpins:
                break;
            case PopupType.OutOfCash:
                break;
            case PopupType.OutOfCashTheft:
                break;
            case PopupType.Rating:
                break;
            case PopupType.SessionExpired:
                break;
        }

        Text.Commit();
        Title.Commit();
    }

    protected override void SetModals()
    {
    }

    protected override bool GotCloseEvent()
    {
        return false;
    }

    /// <summary>
    /// Out of spins, out of cash and session expired finish inside their sub-popup's Show and stop
    /// there. The rating type waits for its sub-popup and then continues below, as does every other
    /// type. The out-of-spins branch logs no open here, because that sub-popup logs it itself once
    /// its product is known.
    /// </summary>
    public IEnumerator Show(PopupType popupType, bool disableInput, PopupTrigger trigger = PopupTrigger.None,
        float showTime = -1, params object[] param)
    {
        CurrentPopupType = popupType;
        TraceLogPopupType(popupType);

        gameObject.SetActive(true);
        IsOpen = true;

        switch (popupType)
        {
            case PopupType.OutOfSpins:
                // The trigger is stored on the sub-popup's analytics data so that its later logs
                // carry it.
                _outOfSpinsMessagePopup._analyticsPopupData.PopupTrigger = trigger;
                yield return StartCoroutine(_outOfSpinsMessagePopup.Show(popupType, disableInput, showTime, param));
                yield break;

            case PopupType.OutOfCash:
                _outOfCashMessagePopup._analyticsPopupData.PopupTrigger = trigger;
                AnalyticsManager.LogPopupOpened(CurrentPopupType, trigger, -1, string.Empty);
                yield return StartCoroutine(_outOfCashMessagePopup.Show(popupType, disableInput, showTime, param));
                yield break;

            case PopupType.Rating:
                _ratingPopup._analyticsPopupData.PopupTrigger = trigger;
				AnalyticsManager.LogPopupOpened(CurrentPopupType, trigger, -1, string.Empty);
                yield return StartCoroutine(_ratingPopup.Show());
                break;
				
			case PopupType.SessionExpired:
				AnalyticsManager.LogPopupOpened(CurrentPopupType, trigger, -1, string.Empty);
				yield return StartCoroutine(_sessionExpiredMessagePopup.Show(popupType, disableInput, showTime, param));
				yield break;
        }
		
        // The generic path waits for the base show and then the fade-in, so the text is filled and
        // the tween starts only once the popup has faded in.
        yield return BaseShowCaller(disableInput, showTime);
        yield return StartCoroutine(FadingObject.FadeIn());
        SetMessageType(popupType, param);

        _scalingTween.Play(0.5f, 1, 0.2f, Easing.EaseType.OutBack);
    }

    /// <summary>
    /// Any exception is swallowed so that a logging failure cannot abort the Show coroutine.
    /// </summary>
    private void TraceLogPopupType(PopupType popupType)
    {
        try
        {
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Opening message popup of type: {0}", popupType), "Main");
        }
        catch
        {
            // Block all exceptions.
        }
    }

    /// <summary>
    /// Starts base Popup.Show as its own coroutine and returns the handle, so Show can yield until
    /// it finishes.
    /// </summary>
    private Coroutine BaseShowCaller(bool disableInput, float showTime)
    {
        return StartCoroutine(base.Show(disableInput, showTime));
    }

    /// <summary>
    /// Out of spins starts the purchase and returns without closing. Out of cash logs BuyCash and
    /// closes. Session expired starts a relogin and, like any other type, closes with Error, since
    /// actionTaken keeps its default.
    /// </summary>
    public void ConfirmAction()
    {
        AnalyticsManager.ExtraData actionTaken = AnalyticsManager.ExtraData.Error;
        switch (CurrentPopupType)
        {
            case PopupType.OutOfSpins:
                JellySingletonHolder<GUIManager>.Instance.BuyOutOfSpinsItem();
                return;
            case PopupType.OutOfCash:
                actionTaken = AnalyticsManager.ExtraData.BuyCash;
                JellySingletonHolder<GUIManager>.Instance.BuyCash();
                break;
			case PopupType.SessionExpired:
				JellySingletonHolder<GameManager>.Instance.Relogin();
				break;
        }
        Close(actionTaken);
    }

    /// <summary>
    /// Sub-popups are deactivated first, then the close is passed to the sub-popup for the current
    /// type, which returns early. Rating, after its own close, and every other type go on to
    /// OnPopupClosing and a fade-out that ends in OnFadedOut.
    /// </summary>
    public void Close(AnalyticsManager.ExtraData actionTaken)
    {
        IsOpen = false;

        _outOfSpinsMessagePopup.gameObject.SetActive(false);
        _outOfCashMessagePopup.gameObject.SetActive(false);
        _ratingPopup.gameObject.SetActive(false);
        _sessionExpiredMessagePopup.gameObject.SetActive(false);

        switch (CurrentPopupType)
        {
            case PopupType.OutOfSpins:
                _outOfSpinsMessagePopup.Close(actionTaken, _outOfSpinsMessagePopup._analyticsPopupData);
                return;
            case PopupType.OutOfCash:
                _outOfCashMessagePopup.Close(actionTaken);
                return;
            case PopupType.Rating:
                _ratingPopup.Close();
                break;
			case PopupType.SessionExpired:
                _sessionExpiredMessagePopup.Close(actionTaken);
				return;
        }

        if (OnPopupClosing != null)
        {
            OnPopupClosing();
        }
       FadingObject.FadeOut(new Action(OnFadedOut), modifySortOrder: true);
    }

    public Action OnPopupClosing;
    public Action OnPopupClosed;
    /// <summary>
    /// For out of spins without a Facebook login, this shows the connect prompt instead of the
    /// queued popups; otherwise the queued popups are shown.
    /// </summary>
    private void OnFadedOut()
    {
        Reset();
        Close();

        if (OnPopupClosed != null)
        {
            OnPopupClosed();
        }

        var isOutOfSpins = CurrentPopupType == PopupType.OutOfSpins;
        if (isOutOfSpins && !JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            JellySingletonHolder<GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect,
                PopupTrigger.OutOfSpins);
            return;
        }

        JellySingletonHolder<GUIManager>.Instance.ShowQueuedPopups();
    }

    /// <summary>
    /// Checks only the minute and second fields: 0:02 closes the popup, but 0:03 or 1:02 does not.
    /// </summary>
    private void UpdateNextSpinTime()
    {
        TimeSpan time = JellySingletonHolder<GameManager>.Instance.NextSpinTime;
        if (time.Minutes == 0 && time.Seconds < 3)
        {
            Close(AnalyticsManager.ExtraData.PopupCanceled);
        }
    }

    private void CancelClicked()
    {
        Close(AnalyticsManager.ExtraData.PopupCanceled);
    }

    private void CloseClicked()
    {
        Close(AnalyticsManager.ExtraData.PopupClosed);
    }

    protected void Update()
    {
        if (Beams.activeSelf)
        {
            _beamsTranform.Rotate(0, 0, BeamRotationSpeed * Time.deltaTime);
        }
    }
}
