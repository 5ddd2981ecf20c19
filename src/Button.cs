/*
 * Runs the wheel's spin button. Touches, mouse-up and, on web or desktop, the space key feed Press
 * and OnRelease, which play button animations and sounds. While auto spin is active, holding the
 * button builds up press time. That time first starts a button effect, then starts auto spin or
 * schedules a tutorial popup to show before it. OnAnimationButtonPress locks input, starts the
 * wheel and asks the server for a spin. SpinWheelCallback handles failures, out-of-spins and
 * results. When the wheel's OnFinishSpin fires, a button still held, or running auto spin, leads
 * to the next spin.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.FastSpin;
using PirateKings.Game.Wheel.AutoSpin;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using PirateKings.Managers.Helpers;
using UnityEngine;

/// <summary>
/// Awake gets both of these with GetComponent, so the attributes guarantee they exist on the
/// object.
/// </summary>
[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(BoxCollider))]
public class Button : MonoBehaviour, ITouchable
{
    private const string BUTTON_CLICK_FAIL_ANIMATION_NAME = "ButtonClickFail";
    private const string BUTTON_AUTOSPIN_RELEASE_ANIMATION_NAME = "ButtonReleaseAutoSpin";
    private const string BUTTON_REGULAR_RELEASE_ANIMATION_NAME = "ButtonRelease";
    private const string BUTTON_RELEASE_FAIL_ANIMATION_NAME = "ButtonReleaseFail";
    private const string BUTTON_CLICK_ANIMATION_NAME = "ButtonClick";

    /// <summary>
    /// Instantiated under the button on a press made while the player's TotalSpins is below 1, and
    /// destroyed one second after its duration ends.
    /// </summary>
    public ParticleSystem FirstPressFxPrefab;
    /// <summary>
    /// Called with the resulting segment economy in SpinWheelCallback, just before the wheel
    /// receives the response.
    /// </summary>
    public Action<WheelSegmentEconomy> OnReceivedSpinResult;
    public Wheel Wheel;

    [SerializeField]
    private PirateButtonAutoSpinEffect _buttonAutoSpinEffect;
    /// <summary>
    /// True when the last valid result landed on an Attack or Steal segment; cleared in
    /// OnTransitionToWheelComplete.
    /// </summary>
    private bool _isInSpecialMode;
    /// <summary>
    /// False while the click animation plays. A release during that time only clears the pressed
    /// state; the animation's completion callback then replays the release.
    /// </summary>
    private bool _isPressAnimFinish;
    /// <summary>
    /// Set when a press is rejected or the server reports no spins left. It stops hold-time
    /// counting in Update and selects the fail release animation.
    /// </summary>
    private bool _pressFailed;
    /// <summary>
    /// Set by the first press made at zero total spins, which lets later touches through OnTouch's
    /// tutorial check.
    /// </summary>
    private bool _alreadyShownWheel;
    private bool _isPressed;
    /// <summary>
    /// Set when the hold reaches full ignition before the tutorial popup was shown. While true, the
    /// button cannot be released, and the popup waits for OnFinishSpin or
    /// OnTransitionToWheelComplete.
    /// </summary>
    private bool _shouldOpenAutoSpinTutorialPopup;
    /// <summary>
    /// Keeps ChangeButtonColorUpdate from restarting the effect every frame until StopButtonEffect
    /// clears it.
    /// </summary>
    private bool _isButtonEffectStarted;
    /// <summary>
    /// Written only by Enable; gates Press, the release sound and spin continuation in
    /// OnFinishSpin.
    /// </summary>
    private bool _enabled = true;

    /// <summary>
    /// Time.time of the last accepted space press; IsSpaceKeyDown ignores presses within one second
    /// of it.
    /// </summary>
    private float _lastSpaceClickTime;
    /// <summary>
    /// Unscaled seconds the button has been held while auto spin is active but not running. The
    /// IsPressed setter resets it to zero.
    /// </summary>
    private float _continuesPressedTime;

    private BoxCollider _collider;
    private Animation _btnAnimation;
    /// <summary>
    /// Taken in OnAnimationButtonPress and released at the top of SpinWheelCallback, whatever the
    /// response.
    /// </summary>
    private InputLockObject _spinInputLock;

    public event Action OnAutoSpinActivate;

    public event Action OnAutoSpinDeactive;

    /// <summary>
    /// Assigned only for responses that are neither connection failures nor invalid.
    /// </summary>
    public SpinWheelResponse LastSpinResponse
    {
        get;
        private set;
    }

    /// <summary>
    /// True from SpinWheel until OnFinishSpin or a failed response sets it false.
    /// </summary>
    public bool IsSpinning
    {
        get;
        private set;
    }

    public bool IsPressed
    {
        get
        {
            return _isPressed;
        }

        // Clearing the press also zeroes the hold time, so each new hold starts counting from
        // zero.
        private set
        {
            _isPressed = value;
            if (!_isPressed)
            {
                _continuesPressedTime = 0.0f;
            }
        }
    }

    protected void Awake()
    {
        _btnAnimation = GetComponent<Animation>();
        _collider = GetComponent<BoxCollider>();

        // These wheel events bring the end of a spin and the start of the result effect back into
        // the button.
        Wheel.OnFinishSpin += OnFinishSpin;
        Wheel.OnResultFxStarted += OnWheelResultFxStarted;

        AndroidInputManager inputManager = JellyServiceLocator.AndroidInput;
        // The Android close-popup input goes to OnEscapeClicked, which stops auto spin if it is
        // running.
        inputManager.OnClosePopup += OnEscapeClicked;
    }

    private void OnWheelResultFxStarted(WheelSegmentEconomy economy)
    {
        // Attack and Steal FXs are behind this wheel segment, so there are actually 2 fxs, because this one finished quicker.
        if (_isInSpecialMode)
        {
            if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning || _shouldOpenAutoSpinTutorialPopup)
            {
                // We don't release the pirate button in this case, it actually looks like the spesific wheel effects continuous, but actually we will return to normal wheels.
                HideDarkBackground();
            }
            else
            {
                // Outside auto spin and with no pending popup, the button is freed here without a
                // release animation, ahead of the longer Attack or Steal effect.
                IsPressed = false;
                StopButtonEffect();
            }
        }
    }

    /// <summary>
    /// Entry point for ITouchable touches. OnFinishSpin also calls it to retry a held press that
    /// had failed.
    /// </summary>
    public void OnTouch()
    {
        // With zero total spins, touches are ignored while the tutorial runs, until its first press has shown the wheel.
        if (CkmClient.LatestPlayerImage.TotalSpins == 0 && !_alreadyShownWheel && TutorialManager.Instance.InTutorial)
        {
            return;
        }

        Press();
    }

    public void Press()
    {
        // An ignored press here does not mark the button as pressed, unlike the busy case below.
        if (!_enabled || !gameObject.activeSelf || !Wheel.gameObject.activeSelf)
        {
            return;
        }

        // Set before the busy check, so a rejected press still counts as held and the mouse-up in
        // Update releases it with the fail animation.
        IsPressed = true;

        if (JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying() || IsSpinning ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning ||
            (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel))
        {
            _pressFailed = true;
            // While auto spin runs, a rejected press stays silent and plays no animation.
            if (gameObject.activeSelf && !JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
            {
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonPressFail, false, 0, 1);
                _btnAnimation.Play(BUTTON_CLICK_FAIL_ANIMATION_NAME);
            }

            return;
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonPress, false, 0, 1);

        if (CkmClient.LatestPlayerImage.TotalSpins < 1)
        {
            StartCoroutine(PlayFirstTimeFx());
            _alreadyShownWheel = true;
        }

        _isPressAnimFinish = false;
        _pressFailed = false;
        // If the button was let go during the click animation, ReleasePirateButton stopped early;
        // this callback sees IsPressed false and completes the release.
        StartCoroutine(AnimationUtil.Play(_btnAnimation, BUTTON_CLICK_ANIMATION_NAME, false, 1, () =>
        {
            _isPressAnimFinish = true;
            if (!IsPressed)
            {
                OnRelease();
            }
        }));
    }

    private IEnumerator PlayFirstTimeFx()
    {
        ParticleSystem fx = Instantiate(FirstPressFxPrefab);
        fx.transform.parent = transform;
        fx.Play(true);
        // The wait covers the prefab's duration plus one second, so a 2-second effect is destroyed
        // after 3 seconds.
        yield return new WaitForSeconds(FirstPressFxPrefab.duration + 1);
        Destroy(fx.gameObject);
    }

    protected void Update()
    {
        HandleSpaceKeyIfWeb();

        // Hold handling runs only for presses that were accepted.
        if (IsPressed && !_pressFailed)
        {
            CountPressingTimeUpdate();
            ChangeButtonColorUpdate();
            CheckAndActivateAutoSpin();
        }

        // Any left mouse button release ends the press, wherever the pointer is.
        if (IsPressed && Input.GetMouseButtonUp(0))
        {
            OnRelease();
        }
    }

    private void HandleSpaceKeyIfWeb()
    {
        if (!RuntimePlatformHelper.IsWeb && !RuntimePlatformHelper.IsDesktop)
        {
            return;
        }

        // Handle keyboard clicks for web
        // Onpress
        if (IsSpaceKeyDown())
        {
            // The time is stored before Press, so a second space press within one second is
            // ignored even if this press is rejected.
            _lastSpaceClickTime = Time.time;
            Press();
        }
        else if (IsSpaceKeyUp())
        {
            OnRelease();
        }
    }

    private void CountPressingTimeUpdate()
    {
        // Time counts only in the window before auto spin starts, so holding during a running auto
        // spin adds nothing.
        bool shouldCount = JellyServiceLocator.AutoSpinController.IsAutoSpinActive && !JellyServiceLocator.AutoSpinController.IsAutoSpinRunning;
        if (shouldCount)
        {
            _continuesPressedTime += Time.unscaledDeltaTime;
        }
    }

    private void ChangeButtonColorUpdate()
    {
        IAutoSpinController autoSpinController = JellyServiceLocator.AutoSpinController;
        if (!autoSpinController.IsAutoSpinActive)
        {
            return;
        }

        float preIgnitionTimeSecs = autoSpinController.PreIgnitionTimeSecs;
        // Example: with PreIgnitionTimeSecs 0.5, the effect starts on the first frame the hold
        // reaches 0.5 s and runs for IgnitionTimeSecs.
        bool shouldStartEffect = _continuesPressedTime >= preIgnitionTimeSecs && !_buttonAutoSpinEffect.IsEffectInProgress && !_isButtonEffectStarted;
        if (shouldStartEffect)
        {
            StartButtonEffect(autoSpinController.IgnitionTimeSecs);
        }
    }

    private void StartButtonEffect(float ignitionTimeSecs)
    {
        _isButtonEffectStarted = true;
        _buttonAutoSpinEffect.StartEffect(ignitionTimeSecs);
    }

    private void CheckAndActivateAutoSpin()
    {
        IAutoSpinController autoSpinController = JellyServiceLocator.AutoSpinController;
        // Once the popup has been scheduled, further checks stop, so the schedule happens at most
        // once per hold.
        bool shouldCheckActivate = autoSpinController.IsAutoSpinActive && !autoSpinController.IsAutoSpinRunning && !_shouldOpenAutoSpinTutorialPopup;
        if (!shouldCheckActivate)
        {
            return;
        }

        float fullIgnitionTimeSecs = autoSpinController.FullIgnitionTimeSecs;
        if (_continuesPressedTime < fullIgnitionTimeSecs)
        {
            return;
        }

        // Should activate
        if (autoSpinController.HasShownTutorialPopup)
        {
            ActivateAutoSpin();
        }
        else if (autoSpinController.IsShowTutorialPopupFlag)
        {
            ScheduleTutorialPopupShow();
        }
        else
        {
            ActivateAutoSpin();
        }
    }

    private void ActivateAutoSpin()
    {
        // Below the minimum island level nothing happens here, and the check repeats every frame
        // while the hold lasts.
        if (!JellyServiceLocator.AutoSpinController.IsMinIslandLevelAchieved)
        {
            return;
        }
        OnAutoSpinActivate.SafeInvoke();
        JellyServiceLocator.AutoSpinController.StartAutoSpin();
        // The background also subscribes OnDarkBackgroundTouched, so tapping it stops auto spin.
        ShowDarkBackground();
    }

    private void ScheduleTutorialPopupShow()
    {
        // Only the flag is set; the popup opens later, when the current spin finishes or the
        // transition to the wheel completes.
        _shouldOpenAutoSpinTutorialPopup = true;
    }

    private void ShowAutoSpinTutorialPopupAndActivate()
    {
        // The flag is cleared and the popup marked as shown before activation, so the next spin
        // starts with auto spin running.
        JellyServiceLocator.AutoSpinController.ShowAutoSpinTutorialPopup(false, () =>
        {
            _shouldOpenAutoSpinTutorialPopup = false;
            JellyServiceLocator.AutoSpinController.HasShownTutorialPopup = true;

            ActivateAutoSpin();
            OnAnimationButtonPress();
        });
    }

    private void OnDarkBackgroundTouched()
    {
        DeactivateAutoSpin(true);
    }

    /// <summary>
    /// Returns true only when auto spin was running and the game is at the wheel. The close-popup
    /// handler receives this result.
    /// </summary>
    private bool DeactivateAutoSpin(bool isStoppedByUser)
    {
        // Just in case, to make sure this doesn't affect other flows
        bool isInWheelState = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Wheel;
        if (!JellyServiceLocator.AutoSpinController.IsAutoSpinRunning || !isInWheelState)
        {
            return false;
        }

        OnAutoSpinDeactive.SafeInvoke();

        JellyServiceLocator.AutoSpinController.StopAutoSpin(isStoppedByUser);
        HideDarkBackground();
        // Called after StopAutoSpin, because ReleasePirateButton returns early while
        // IsAutoSpinRunning is true.
        ReleasePirateButton(true);

        return true;
    }

    private bool OnEscapeClicked()
    {
        return DeactivateAutoSpin(true);
    }

    private bool IsSpaceKeyDown()
    {
        // Example: a space press at 10.0 s is followed by one at 10.8 s, which is ignored, and one
        // at 11.2 s, which is accepted.
        return Input.GetKeyDown(KeyCode.Space) && (Time.time - _lastSpaceClickTime > 1.0f) && IsInputStateValid();
    }

    private bool IsInputStateValid()
    {
        // Space counts only in the All or GameWorldOnly input modes and while no dark background
        // is visible.
        return (JellyServiceLocator.InputManager.CurrentInputMode == InputMode.All || JellyServiceLocator.InputManager.CurrentInputMode == InputMode.GameWorldOnly) &&
               (!JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.IsVisible);
    }

    private bool IsSpaceKeyUp()
    {
        return Input.GetKeyUp(KeyCode.Space) && IsInputStateValid();
    }

    public void OnRelease()
    {
        ReleasePirateButton();
    }

    private void ReleasePirateButton(bool isAutospinDeactivating = false)
    {
        // While auto spin runs or the tutorial popup is pending, the button stays held and nothing
        // is reset.
        if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning || _shouldOpenAutoSpinTutorialPopup)
        {
            return;
        }

        IsPressed = false;
        StopButtonEffect();

        // This is an early release: state is cleared now, and the click animation's callback plays
        // the release later.
        if (!_isPressAnimFinish)
        {
            return;
        }

        if (_pressFailed)
        {
            _btnAnimation.Play(BUTTON_RELEASE_FAIL_ANIMATION_NAME);
        }
        else
        {
            if (isAutospinDeactivating)
            {
                _btnAnimation.Play(BUTTON_AUTOSPIN_RELEASE_ANIMATION_NAME);
            }
            else
            {
                _btnAnimation.Play(BUTTON_REGULAR_RELEASE_ANIMATION_NAME);
            }

            // When the button is disabled, the release animation plays without the release sound.
            if (_enabled)
            {
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonRelease, false, 0, 1);
            }
        }
    }

    private void StopButtonEffect()
    {
        _isButtonEffectStarted = false;
        _buttonAutoSpinEffect.StopEffect();
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        IsSpinning = false;

        // For an Attack or Steal result, the pending popup waits for OnTransitionToWheelComplete
        // instead.
        if (_shouldOpenAutoSpinTutorialPopup && !_isInSpecialMode)
        {
            ShowAutoSpinTutorialPopupAndActivate();
        }
        else
        {
            // A button still held keeps the cycle going. In special mode it is released; with auto
            // spin it spins again; after a failed press it retries through OnTouch; otherwise it
            // spins again and flags a continuous press for analytics.
            if (IsPressed && _enabled)
            {
                if (_isInSpecialMode)
                {
                    OnRelease();
                }
                else
                {
                    if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
                    {
                        OnAnimationButtonPress();
                    }
                    else if (_pressFailed)
                    {
                        OnTouch();
                    }
                    else
                    {
                        OnAnimationButtonPress();
                        AnalyticsManager.IsAutoSpinContinuousPress = true;
                    }
                }
            }
        }
    }

    private void ShowDarkBackground()
    {
        StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(
            UguiDarkBackgrounds.BackgroundType.AutoSpinBackground, false));
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnDarkBackgroundTouched;
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent += OnDarkBackgroundTouched;
    }

    private void HideDarkBackground()
    {
        StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(
            UguiDarkBackgrounds.BackgroundType.None, false));
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnDarkBackgroundTouched;
    }

    private void OnAnimationButtonPress()
    {
        // Input is limited to GameWorldOnly until SpinWheelCallback unlocks it.
        _spinInputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GameWorldOnly, name, "Spin Button Pressed", false));

        // With no local spins, the wheel does not start here. The request still goes out, and a
        // valid response starts the wheel in SpinWheelCallback.
        if (JellySingletonHolder<GameManager, GameManager>.Instance.Spins > 0)
        {
            // Locking the input, so player cannot start another spin transition by touching the visible buttons.
            SpinWheel();

            // Prevents the UI to receive OnPress events on other UI components
            JellyServiceLocator.InputManager.SetModal(new[]
            {
                gameObject
            });
            TutorialManager.Instance.OnRedButtonPress();
        }

        // The wheel's cheat value is sent only when CanUseCheat is true.
        CkmClient.SpinWheel(
            JellySingletonHolder<GameManager, GameManager>.Instance.CanUseCheat ? Wheel.Cheat : Wheel.WHEEL_CHEAT_DISABLED,
            SpinWheelCallback);

        JellyServiceLocator.TraceLogManager.WriteEntry("* SPIN!   cash: " + CkmClient.LatestPlayerImage.Cash, "Main");
    }

    private void SpinWheel()
    {
        IsSpinning = true;
        // Only auto spin may use a fast spin, and each auto spin increments the used counter.
        if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
        {
            TrySpinWheelFast();
            ++JellyServiceLocator.AutoSpinController.TotalAutoSpinUsed;
        }
        else
        {
            Wheel.StartNormalSpin();
        }
    }

    private void TrySpinWheelFast()
    {
        IFastSpinController fastSpinController = JellyServiceLocator.FastSpinController;
        bool shouldSpinFast = fastSpinController.ShouldSpinFast(JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
        // A fast spin needs both the feature flag and ShouldSpinFast for the current spin count.
        bool shouldUseFastSpin = fastSpinController.IsFeatureFlagEnabled && shouldSpinFast;

        if (shouldUseFastSpin)
        {
            Wheel.StartFastSpin(fastSpinController.MinSpinTimeSecs);
        }
        else
        {
            Wheel.StartNormalSpin();
        }
    }

    private void SpinWheelCallback(SpinWheelResponse spinWheelResponse)
    {
        // The unlock comes first, so each response path, including the early returns, releases the
        // lock.
        JellyServiceLocator.InputManager.UnlockInput(_spinInputLock);

        if (spinWheelResponse.IsConnectionFailure)
        {
            // If the wheel had started, it stops with a null result and the bar shows one more
            // spin; with Spins at 4, the bar shows 5.
            if (IsSpinning)
            {
                Wheel.ReceiveResult(null);
                IsSpinning = false;
                JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(JellySingletonHolder<GameManager, GameManager>.Instance.Spins + 1);
            }

            return;
        }

        // Spinning failed
        if (!spinWheelResponse.IsValid)
        {
            Wheel.ReceiveResult(null);
            IsSpinning = false;

            // The modal is left in place while a message popup is open.
            if (!JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.IsOpen)
            {
                JellyServiceLocator.InputManager.ClearModal();
            }

            if (spinWheelResponse.ErrorCode == ErrorCodeType.OutOfSpins)
            {
                JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(0);
                OnNoSpinsLeft();
            }

            return;
        }

        LastSpinResponse = spinWheelResponse;

        // The wheel did not start locally because there were no spins, so it starts now and the
        // bar syncs to the server's spin count.
        if (!IsSpinning)
        {
            SpinWheel();
            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(spinWheelResponse.PlayerState.Spins);
        }

        int resultSlotId = spinWheelResponse.SlotId;

        WheelSegmentEconomy resultEconomy = CkmClient.LatestWheelEconomy.GetEconomyForSlot(resultSlotId);
        // Attack and Steal results switch the button into special mode, which changes both
        // OnWheelResultFxStarted and OnFinishSpin.
        _isInSpecialMode = resultEconomy.EconomyType == WheelEconomyType.Attack || resultEconomy.EconomyType == WheelEconomyType.Steal;

        if (spinWheelResponse.DidReceiveFBBonus)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectedPopup(PopupTrigger.OutOfSpins);
            UserTrackingManager userTrackingManager = JellyServiceLocator.UserTrackingManager;
            userTrackingManager.ReportFBConnect();
        }

        if (OnReceivedSpinResult != null)
        {
            OnReceivedSpinResult(resultEconomy);
        }

        Wheel.ReceiveResult(spinWheelResponse);

        // log analytics
        AnalyticsManager.LogSpin(spinWheelResponse.PlayerState.TotalSpins, resultEconomy);
    }

    private void OnNoSpinsLeft()
    {
        // Marking the press as failed keeps a held button from counting time, and OnFinishSpin
        // routes it to the retry path.
        _pressFailed = true;
        StopButtonEffect();

        IAutoSpinController autoSpinController = JellyServiceLocator.AutoSpinController;
        // A running auto spin with IsZeroSpinContinue uses the AutoSpin funnel trigger, and a
        // manual press uses Click. A running auto spin without that flag shows nothing and is only
        // stopped.
        bool shouldFunnel = autoSpinController.IsAutoSpinRunning && autoSpinController.IsZeroSpinContinue;
        if (shouldFunnel)
        {
            OnOutOfSpins(FunnelTrigger.AutoSpin);
        }
        else if (!autoSpinController.IsAutoSpinRunning)
        {
            OnOutOfSpins(FunnelTrigger.Click);
        }

        // false records that the user did not stop it; the call does nothing if auto spin is not
        // running.
        DeactivateAutoSpin(false);
    }

    private void OnOutOfSpins(FunnelTrigger trigger)
    {
        // A login-time variable chooses between the out-of-spins funnel and the plain popup.
        bool funnelEnabled = LoginResponseContainer.LoginResponse.Variables.is_out_of_spins_funnel_enabled;
        if (funnelEnabled)
        {
            StartOutOfSpinsFunnel(trigger);
        }
        else
        {
            ShowNoSpinsLeft();
        }
    }

    private void StartOutOfSpinsFunnel(FunnelTrigger trigger)
    {
        // The exit popup is disabled for the duration of the funnel.
        JellyServiceLocator.AndroidInput.IsExitPopupEnbaled = false;

        OutOfSpinsTriggerFunnelSignal signal = JellyServiceLocator.GetSignal<OutOfSpinsTriggerFunnelSignal>();
        // The signal carries index -1 and a UGuiOnly input lock, which is not released in this
        // class.
        signal.FunnelIndex = -1;
        signal.InputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Out of spins funnel", "Lock input during funnel", false));
        signal.Dispatch();

        AnalyticsManager.LogOutOfSpinsFlowStart(trigger);
    }

    private void ShowNoSpinsLeft()
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowOutOfSpins(PopupTrigger.OutOfSpins);
        StartCoroutine(JellySingletonHolder<SpinBar, SpinBar>.Instance.PlayNoMoreSpinsEffect());
    }

    public void Enable(bool isVisible)
    {
        // Disabling the collider also stops touches from reaching OnTouch.
        _enabled = isVisible;
        _collider.enabled = isVisible;
    }

    public void OnTransitionToWheelComplete()
    {
        _isInSpecialMode = false;
        // A pending tutorial popup takes priority over resuming a running auto spin.
        if (_shouldOpenAutoSpinTutorialPopup)
        {
            ShowAutoSpinTutorialPopupAndActivate();
        }
        else if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
        {
            // A running auto spin resumes after the transition, with its background shown again
            // and the next spin started.
            ShowDarkBackground();
            OnAnimationButtonPress();
        }
    }

    protected void OnApplicationPause(bool didPause)
    {
        // Going to the background stops auto spin, unless bragging has been initiated.
        if (!BragManager.IsBraggingInitiated)
        {
            DeactivateAutoSpin(true);
        }
    }

    protected void OnDestroy()
    {
        AndroidInputManager inputManager = JellyServiceLocator.AndroidInput;
        inputManager.OnClosePopup -= OnEscapeClicked;
    }

    /// <summary>
    /// Shorthand for the service locator's client; LatestPlayerImage supplies the spin counts read
    /// above.
    /// </summary>
    private CKMClient CkmClient
    {
        get
        {
            return JellyServiceLocator.CkmClient;
        }
    }
}
