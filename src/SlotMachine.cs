/*
 * Runs a slot machine mini-game: the player spends a token by dragging the handle or by tapping,
 * the server decides the spin, and the wheels and sign animate the outcome. Drag input moves from
 * OnTouchHandle through Update, and tap or button input from TapSpin through the coin coroutines
 * and the handle tween, into the Spin coroutine. Spin hides the GUI, takes an input lock, sends
 * SpinSlotMachine and starts the wheels. OnSpinSlotMachineComplete then rolls back on failure, or
 * builds icons and runs DisplayResults, which stops the wheels, plays the win effects and restores
 * GUI and input. CoinCount, InsertedCoin, IsSpinning and the single _inputLock are shared across
 * these paths. Init must run first, because it caches the tweens, the glow colors and the
 * screen-space drag range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Easing;
using MideRel;
using UnityEngine;
using PirateKings.Input;
using UnityEngine.UI;

[RequireComponent(typeof(SlotMachineAnimations))]
public class SlotMachine : JellySingleton<SlotMachine, SlotMachine>
{
    /// <summary>
    /// Longest press, in seconds of Time.time, that Update still treats as a tap when the handle
    /// has barely moved.
    /// </summary>
    private const float TAP_TIME_LIMIT = 0.5f;
    /// <summary>
    /// Sent with every spin request; the icons shown come from the Result the server returns, not
    /// from this value.
    /// </summary>
    public SlotMachineResultType ExpectedResult = SlotMachineResultType.None;
    /// <summary>
    /// Local x rotation, in degrees, of the fully pulled handle; Init copies it into
    /// _handleMaxRotation.
    /// </summary>
    public float HandleMaxRotation = 90f;
    /// <summary>
    /// Total swing, in degrees, of the jolt PlayHandleLockEffect gives the handle when it is
    /// released during a spin.
    /// </summary>
    public float HandleJump = 5;
    public float HandleSpeed = 3f;
    public float DropHandleSpeed = 1f;
    public float ReturnHandleSpeed = 1f;
    /// <summary>
    /// Seconds the return tween waits before moving when the handle is released mid-spin, leaving
    /// time for the jolt to play.
    /// </summary>
    public float ReturnHandleDelay = 1f;
    public float SpinSpeed = 3000f;
    public float BlurSpeed = 300;
    public float TextChangeTime = 2f;
    public float TimeBetweenWheelResults = 1f;
    public string MoveAnimationName = "Move";
    public float GlowTweenTime = 0.1f;

    /// <summary>
    /// True while the server-granted free spin is unused; UpdateTokens sets it and
    /// DestroyInsertedCoin clears it when the free coin is spent.
    /// </summary>
    [HideInInspector]
    public bool HasFreeCoin;

    [SerializeField]
    private Camera _mainCamera;

    /// <summary>
    /// Invoked once near the end of DisplayResults; OnDestroy sets it to null, releasing its
    /// subscribers.
    /// </summary>
    public Action OnFinishSpin;
    public CoinStacks CoinStack;
    public Coin FreeCoin;
    public GameObject Handle;
    public Easing.EaseType ReturnHandleEase;
    public Transform HandleTouchMax;
    public Transform HandleTouchMin;
    public Coin InsertedCoin;
    public Lights Lights;
    public Action<int> OnCoinAmountChange;
    public float SpinTime;
    /// <summary>
    /// Set once a coin is committed to a spin and cleared by StopSpin or at the end of
    /// DisplayResults; while true, Update ignores handle input and ReturnHandle jolts and delays
    /// the handle.
    /// </summary>
    public bool IsSpinning;

    public GameObject TextContainer;
    public Text Text;
    public List<SlotMachineWheel> Wheels;
    public HandleGlow HandleGlow;
    public Renderer DrumGlow1;
    public Renderer DrumGlow2;
    public Renderer DrumGlow3;

    /// <summary>
    /// Each drum glow pairs a tween that drives alpha between 0 and 1 with the material color read
    /// in Init, whose RGB is reused on every alpha update.
    /// </summary>
    private ValueToTween _drumGlowTween1;
    private Color _drumGlowColor1;

    private ValueToTween _drumGlowTween2;
    private Color _drumGlowColor2;

    private ValueToTween _drumGlowTween3;
    private Color _drumGlowColor3;

    public int CoinCount
    {
        get { return _coinCount; }
        private set
        {
            // Every write, including += and -=, is clamped to 0..1000 and then reported on the
            // gameplay event bus; for example, adding 5 to 998 stores 1000.
            _coinCount = Mathf.Clamp(value, 0, 1000);

            MideRel.JellyServiceLocator.GameplayEventBus.ReportDailyBonusCoinsCountChanged(_coinCount);
        }
    }
    
    private int _coinCount;
    /// <summary>
    /// Vertical mouse travel in pixels, summed since the drag began; it is reset on release and in
    /// ReturnHandle.
    /// </summary>
    private float _draggedDistance;
    private Vector3 _handleMaxRotation;
    private Vector3 _handleTouchMax;
    private Vector3 _handleTouchMin;
    private ValueToTween _handleValueToTween;
    private bool _holdingHandle;
    private Vector3 _initialHandleRotation;
    private float _lastTouchY;
    /// <summary>
    /// Pixel height on screen between the two touch markers; a drag of this length pulls the handle
    /// all the way.
    /// </summary>
    private float _maxDragDistance;
    private int _prize;
    private Color32 _signTextColor;
    private SlotMachineAnimations _slotMachineAnimations;
    /// <summary>
    /// Time.time at the moment the handle was touched, used by the tap check in Update.
    /// </summary>
    private float _touchTime;
    private WheelIconType[] _wheelIcons;
    private SlotMachineResultType _result;
    /// <summary>
    /// True while the return tween runs; OnTouchHandle ignores presses until OnReturnedHandle
    /// clears it.
    /// </summary>
    private bool _handleReturning;
    /// <summary>
    /// Loop flag for PlayDrumGlowEffect; clearing it ends the loop after the current glow pass
    /// finishes.
    /// </summary>
    private bool _isDrumGlowEffectPlaying;
    /// <summary>
    /// Counts the shakes in HandleOutOfCoins; after three shakes, the next call shows a popup and
    /// resets the count.
    /// </summary>
    private int _outOfCoinsCounter;

    /// <summary>
    /// The one input lock this machine holds: TapSpin takes it, Spin swaps it for a spin lock, and
    /// the failure, no-spin and result paths release it.
    /// </summary>
    private InputLockObject _inputLock;

    public override void Init()
    {
        // Nothing is cached until GameManager is initialised; OnEnable applies the same guard.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        _drumGlowColor1 = DrumGlow1.material.color;
        _drumGlowTween1 = DrumGlow1.GetComponent<ValueToTween>();

        _drumGlowColor2 = DrumGlow2.material.color;
        _drumGlowTween2 = DrumGlow2.GetComponent<ValueToTween>();

        _drumGlowColor3 = DrumGlow3.material.color;
        _drumGlowTween3 = DrumGlow3.GetComponent<ValueToTween>();

        _drumGlowTween1.OnValueChanged += OnDrumGlow1Changed;
        _drumGlowTween2.OnValueChanged += OnDrumGlow2Changed;
        _drumGlowTween3.OnValueChanged += OnDrumGlow3Changed;

        // Sets each glow to alpha 0, so the drums start dark before any tween runs.
        OnDrumGlow1Changed(0f);
        OnDrumGlow2Changed(0f);
        OnDrumGlow3Changed(0f);

        _signTextColor = Text.color;
        _handleValueToTween = Handle.GetComponent<ValueToTween>();
        _handleValueToTween.OnValueChanged += OnHandleValueChanged;
        _slotMachineAnimations = GetComponent<SlotMachineAnimations>();
        _initialHandleRotation = Handle.transform.localEulerAngles;
        // Starts from the rest angles and replaces only x, so the Lerp in RotateHandle turns the
        // handle about the x axis alone.
        _handleMaxRotation = Handle.transform.localEulerAngles;
        _handleMaxRotation.x = HandleMaxRotation;
        // The touch markers are projected to the screen once, here, so the drag range follows the
        // camera view at Init time; markers at screen y 300 and 500 give a 200-pixel range.
        _handleTouchMin = _mainCamera.WorldToScreenPoint(HandleTouchMin.position);
        _handleTouchMax = _mainCamera.WorldToScreenPoint(HandleTouchMax.position);
        _maxDragDistance = _handleTouchMax.y - _handleTouchMin.y;
    }

    protected override void OnDestroy()
    {
        OnFinishSpin = null;

        base.OnDestroy();
    }

    private void OnFreeCoinInserted()
    {
        DestroyInsertedCoin();
        StartCoroutine(Spin(isFreeCoin: true));
    }

    private enum SignStateType
    {
        Idle,
        Win,
        PullHandle,
        Spinning,
    }

    private void ChangeSignState(SignStateType signState)
    {
        // Coroutines started by name can be stopped by name, so each state's text loop is ended
        // before the next one begins, and only one runs at a time.
        StopCoroutine("ShowIdleText");
        StopCoroutine("ShowHandleText");
        StopCoroutine("ShowSpinText");
        StopCoroutine("ShowWonText");

        // ShowWonText flashes the text color, so the original sign color is restored on every
        // state change.
        Text.color = _signTextColor;

        switch (signState)
        {
            case SignStateType.Idle:
                Lights.Animate(Lights.AnimationType.WalkingAnts3);
                StartCoroutine("ShowIdleText");
                break;

            case SignStateType.Win:
                StartCoroutine("ShowWonText");
                Lights.Animate(Lights.AnimationType.WalkingAnts2);
                break;

            case SignStateType.PullHandle:
                Lights.Animate(Lights.AnimationType.WalkingAnts3Rev);
                StartCoroutine("ShowHandleText");
                break;

            case SignStateType.Spinning:
                Lights.Animate(Lights.AnimationType.Blink);
                StartCoroutine("ShowSpinText");
                break;

            default:
                throw new ArgumentOutOfRangeException("signState");
        }
    }

    /// <summary>
    /// Loops until stopped: the title for 1.5 s, a 0.2 s gap, then the insert-token prompt blinking
    /// five times at 0.2 s on and 0.2 s off, a 3.7 s cycle in all.
    /// </summary>
    private IEnumerator ShowIdleText()
    {
        // Sets normal scale; Spinning enlarges the container, while PullHandle and Win keep
        // whatever scale the previous state set.
        TextContainer.transform.localScale = new Vector3(1f , 1f , 1f);
        float slotTextTimer = 1.5f;
        float blinkTimer = 0.2f;
        int numberOfBlinks = 5;

        while (true)
        {
            ShowText();
            DisplayText(PirateKingStrings.SlotMachine.SlotmachineText);
            yield return new WaitForSeconds(slotTextTimer);
            HideText();
            yield return new WaitForSeconds(blinkTimer);

            DisplayText(PirateKingStrings.SlotMachine.InsertToken);
            for (int blinkNum = 0; blinkNum < numberOfBlinks; blinkNum ++)
            {
                ShowText();
                yield return new WaitForSeconds(blinkTimer);
                HideText();
                yield return new WaitForSeconds(blinkTimer);
            }
        }
    }

    /// <summary>
    /// Blinks the pull-handle prompt at 0.25 s on and 0.25 s off, two blinks a second, until the
    /// state changes.
    /// </summary>
    private IEnumerator ShowHandleText()
    { 
        var blinkTimer = 0.25f;

        DisplayText(PirateKingStrings.SlotMachine.PullHandle);

        while (true)
        {
            ShowText();
            yield return new WaitForSeconds(blinkTimer);
            HideText();
            yield return new WaitForSeconds(blinkTimer);
        }
    }

    private IEnumerator ShowSpinText()
    {
        // Enlarges the sign to 1.2 on x and y while the wheels spin.
        TextContainer.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        var blinkTimer = 0.15f;

        DisplayText(PirateKingStrings.SlotMachine.Spin);
        
        while (true)
        {
            ShowText();
            yield return new WaitForSeconds(blinkTimer);
            HideText();
            yield return new WaitForSeconds(blinkTimer);
       }
    }

    /// <summary>
    /// Shows the prize, then switches the text between a fixed green and the sign color every 0.05
    /// s until ChangeSignState stops it.
    /// </summary>
    private IEnumerator ShowWonText()
    { 
        var blinkTimer = 0.05f;
        

        var newColor = new Color32(94, 175, 83, 255);

        // N0 adds group separators and drops decimals, so a prize of 12500 shows as 12,500 under a
        // culture that groups with commas.
        DisplayText(_prize.ToString("N0"));
        ShowText();

        while (true)
        {
            Text.color = newColor;
            yield return new WaitForSeconds(blinkTimer);
            Text.color = _signTextColor;
            yield return new WaitForSeconds(blinkTimer);
        }
    }

    private void HideText()
    {
        Text.enabled = false;
    }

    private void ShowText()
    {
        Text.enabled = true;
    }

    private void DisplayText(string text)
    {
        Text.text = text;
    }

    /// <summary>
    /// Does nothing before GameManager is ready; otherwise it sets the sign to Idle and lights the
    /// handle only when a token remains.
    /// </summary>
    private void OnEnable()
    {
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        ChangeSignState(SignStateType.Idle);

        HandleGlow.SetHandleGlowVisibility(CoinCount > 0);
    }

    public void OnLoggedIn(LoginResponse response)
    {
        // Puts the handle back at rest before the server counts are applied.
        Reset();
        UpdateTokens(response.HasFreeSlotSpin, response.SlotSpinTokens);
    }

    public void UpdateTokens(GetSlotSpinsAmountResponse response)
    {
        UpdateTokens(response.HasFreeSpin, response.SlotSpinTokens);
    }

    /// <summary>
    /// Applies a token count from the server: the stack shows the paid tokens, and CoinCount adds
    /// one for an unused free spin, so 3 tokens plus a free spin give CoinCount 4. While the free
    /// coin is showing, the stack cannot be used.
    /// </summary>
    private void UpdateTokens(bool hasFreeCoin, int tokens)
    {
        CoinStack.SetStartingCoins(tokens);
        CoinCount = tokens;
        HasFreeCoin = hasFreeCoin;

        if (hasFreeCoin)
        {
            ++CoinCount;
            FreeCoin.gameObject.SetActive(true);
            CoinStack.Usable = false;
        }
        else
        {
            FreeCoin.gameObject.SetActive(false);
            CoinStack.Usable = true;
        }

        ShowAndUpdateButton();

        // Saves the paid count without the free spin, along with the free flag, so the example
        // above saves 3.
        SaveManager.LastSlotMachineTokenCount = tokens;
        SaveManager.LastSlotMachineFreeCoin = hasFreeCoin;
    }

    public void AddCoins(int amount)
    {
        // DailySpin is made active for the length of this call, then deactivated again unless the
        // slot machine transition state is current.
        if (!DailySpin.Instance.gameObject.activeSelf)
        {
            DailySpin.Instance.gameObject.SetActive(true);
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.SlotCoinsDrop);

        StartCoroutine(CoinStack.AddCoins(amount));

        CoinCount += amount;

        // Only a positive total lights the handle here; this method never turns the glow off.
        if (CoinCount > 0)
        {
            HandleGlow.SetHandleGlowVisibility(true);
        }

        if (TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.SlotMachine)
        {
            DailySpin.Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tween callback that writes the tweened value into the handle's local x rotation.
    /// </summary>
    private void OnHandleValueChanged(float currentValue)
    {
        var rotation = Handle.transform.localEulerAngles;
        rotation.x = currentValue;
        Handle.transform.localEulerAngles = rotation;
    }

    public bool TryInsertCoin(Coin coin)
    {
        // The slot holds one coin: a new insert is refused while InsertedCoin is set.
        if (InsertedCoin != null)
        {
            return false;
        }

        ChangeSignState(SignStateType.PullHandle);
        InsertedCoin = coin;

        return true;
    }

    /// <summary>
    /// Starts one spin: it returns at once when no token is counted, hides the GUI, and after 0.2 s
    /// swaps TapSpin's lock for a spin lock. The request goes out before the local count drops by
    /// one. The result arrives later in OnSpinSlotMachineComplete; this coroutine only starts the
    /// wheels, 0.1 s apart.
    /// </summary>
    private IEnumerator Spin(bool didPullHandle = false, bool isFreeCoin = false)
    {
        if (CoinCount == 0)
        {
            yield break;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Slot machine spin, cash before: {0}, coins before: {1}, has free coin? {2}", CkmClient.LatestPlayerImage.Cash, CoinCount, HasFreeCoin));

        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
        TokenCountdown.Instance.Hide();

        yield return new WaitForSeconds(0.2f);

        // Releases the tap lock first, so exactly one lock is held during the spin.
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        _inputLock = MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, this.name, "Spin slot machine"));

        IsSpinning = true;

        // Spin
        CkmClient.SpinSlotMachine(OnSpinSlotMachineComplete, ExpectedResult);

        // Only the drag path logs here; tap and button spins were already logged in
        // OnSpinTapSpinEnd.
        if (didPullHandle)
        {
            AnalyticsManager.LogDailySpin(AnalyticsManager.ExtraData.DailySpinHandle, isFreeCoin);
        }

        // The local count drops right away; on a connection failure the token is added back
        // through AddCoins.
        CoinCount -= 1;

        ChangeSignState(SignStateType.Spinning);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyReelSpin, true);
        // Spin animation
        for (int wheelIndex = 0; wheelIndex < Wheels.Count; wheelIndex++)
        {
            Wheels[wheelIndex].StartSpinning();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Tweens the handle from its current angle back to rest. During a spin it plays the jolt and
    /// waits ReturnHandleDelay first. _handleReturning blocks new touches until OnReturnedHandle
    /// runs.
    /// </summary>
    public void ReturnHandle()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverRelease);

        if (IsSpinning)
        {
            StartCoroutine(PlayHandleLockEffect());
        }
        _handleReturning = true;
        _draggedDistance = 0;
        _handleValueToTween.OnTweenComplete = OnReturnedHandle;
        _handleValueToTween.Play(Handle.transform.localEulerAngles.x, _initialHandleRotation.x, ReturnHandleSpeed, ReturnHandleEase, IsSpinning ? ReturnHandleDelay : 0f);
    }

    private void OnReturnedHandle()
    {
        // The glow returns here only when the machine is idle with tokens left; after a spin,
        // DisplayResults sets the glow instead.
        if (!IsSpinning && CoinCount > 0)
        {
            HandleGlow.SetHandleGlowVisibility(true);
        }

        _handleReturning = false;
    }

    /// <summary>
    /// Nudges the handle up by half the jump, down by a full jump, then up by half again, 0.1 s
    /// apart; with HandleJump 5 that is +2.5, −2.5 and 0 degrees from the start.
    /// </summary>
    private IEnumerator PlayHandleLockEffect()
    {
        var handleRotation = Handle.transform.localEulerAngles;
        handleRotation.x += (HandleJump / 2);
        Handle.transform.localEulerAngles = handleRotation;
        yield return new WaitForSeconds(0.1f);
        handleRotation.x -= HandleJump;
        Handle.transform.localEulerAngles = handleRotation;
        yield return new WaitForSeconds(0.1f);
        handleRotation.x += (HandleJump / 2);
        Handle.transform.localEulerAngles = handleRotation;
    }

    /// <summary>
    /// Snaps the handle's x rotation back to rest, with no tween.
    /// </summary>
    private void Reset()
    {
        var handleRotation = Handle.transform.localEulerAngles;
        handleRotation.x = _initialHandleRotation.x;
        Handle.transform.localEulerAngles = handleRotation;
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine on this component, including the sign text, the drum
    /// glow and any running Spin or DisplayResults. The first three wheels are then stopped on
    /// fixed icons; the sign is not restarted here.
    /// </summary>
    private void StopSpin()
    {
        StopAllCoroutines();

        IsSpinning = false;
        Wheels[0].StopSpinning(WheelIconType.Coin);
        Wheels[1].StopSpinning(WheelIconType.Compass);
        Wheels[2].StopSpinning(WheelIconType.Diamond);
    }

    /// <summary>
    /// Server callback for the request sent in Spin. A connection failure stops a running spin and
    /// refunds its token through AddCoins; an invalid response stops the spin with no refund. Both
    /// of those paths restore the GUI and release the lock. A valid response stores the prize and
    /// icons, logs them, updates achievements and the treasure chest, and starts DisplayResults.
    /// </summary>
    private void OnSpinSlotMachineComplete(SlotSpinResponse slotSpinResponse)
    {
        if (slotSpinResponse.IsConnectionFailure)
        {
            if (IsSpinning)
            {
                StopSpin();

                AddCoins(1);
            }
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
            StartCoroutine(TokenCountdown.Instance.Show());
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);

            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();
            return;
        }

        if (!slotSpinResponse.IsValid)
        {
            StopSpin();

            Debug.Log(string.Format("An error occured: {0}", slotSpinResponse.ErrorCode));

            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
            StartCoroutine(TokenCountdown.Instance.Show());
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);

            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();
            
            return;
        }

        AnalyticsManager.AddEarnings(slotSpinResponse.WonAmount);

        _prize = slotSpinResponse.WonAmount;
        // The icons are built here from the result type alone, with random picks wherever the type
        // allows them.
        _wheelIcons = CalculateWheelIcons(slotSpinResponse.Result);

        var reward = "Slot machine reward: " + slotSpinResponse.WonAmount + ",     ";
        if (_wheelIcons != null)
        {
            foreach (var wheelIcon in _wheelIcons)
            {
                reward += wheelIcon + ", ";
            }
        }
        reward += "    updated cash: " + CkmClient.LatestPlayerImage.Cash;
        reward += "    coins left: " + CoinCount + "   has free? " + HasFreeCoin;
        MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(reward);

        _result = slotSpinResponse.Result;

        AchievementManager.OnDailySpin();
        AchievementManager.OnCashGain(slotSpinResponse.WonAmount);

        TreasureChest.Instance.UpdateTreasureChestState(slotSpinResponse.FreeSlotSpinsCount);
        StartCoroutine(DisplayResults());
    }

    /// <summary>
    /// Fills slots startIndex through 2 with icons drawn from the pool, replacing the pool with
    /// RemoveObjectAtIndex's result after each draw. Slots before startIndex keep the enum's
    /// default value for the caller to set; with startIndex 1, two draws fill slots 1 and 2.
    /// </summary>
    private static WheelIconType[] GetRandomWheelIcons(WheelIconType[] possibleIcons,int startIndex)
    {
        var icons = new WheelIconType[3];
        for (int i = startIndex; i < icons.Length; i++)
        {
            var rand = UnityEngine.Random.Range(0, possibleIcons.Length);
            icons[i] = possibleIcons[rand];
            possibleIcons = possibleIcons.RemoveObjectAtIndex(rand);
        }
        return icons;
    }

    /// <summary>
    /// Maps a result to three icons. Win1 draws all three from the pool, with the first never Coin
    /// or Diamond. Win2 and Win3 fix the first icon as Coin or Diamond and draw the rest. Win4 to
    /// Win8 show three of one icon. Any other result leaves all three at the enum's default value.
    /// </summary>
    private WheelIconType[] CalculateWheelIcons(SlotMachineResultType slotMachineResult)
    {
        var wheelIcons = new WheelIconType[3];
        var possibleIcons = (WheelIconType[])Enum.GetValues(typeof(WheelIconType));
        switch (slotMachineResult)
        {
            case SlotMachineResultType.Win1:
                for (int i = 0; i < wheelIcons.Length; i++)
                {
                    var rand = -1;
                    if (i == 0)
                    {
                        // Redraws until the first icon is neither Coin nor Diamond, the icons that
                        // lead Win2 and Win3.
                        do
                        {
                            rand = UnityEngine.Random.Range(0, possibleIcons.Length);
                        } while (possibleIcons[rand] == WheelIconType.Coin || possibleIcons[rand] == WheelIconType.Diamond);
                    }
                    else
                    {
                        rand = UnityEngine.Random.Range(0, possibleIcons.Length);
                    }

                    wheelIcons[i] = possibleIcons[rand];
                    possibleIcons = possibleIcons.RemoveObjectAtIndex(rand);
                }
                break;

            case SlotMachineResultType.Win2:
                wheelIcons = GetRandomWheelIcons(possibleIcons, 1);
                wheelIcons[0] = WheelIconType.Coin;
                break;

            case SlotMachineResultType.Win3:
                wheelIcons = GetRandomWheelIcons(possibleIcons, 1);
                wheelIcons[0] = WheelIconType.Diamond;
                break;

            case SlotMachineResultType.Win4:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Compass;
                break;

            case SlotMachineResultType.Win5:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Barrel;
                break;

            case SlotMachineResultType.Win6:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Skull;
                break;

            case SlotMachineResultType.Win7:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Flag;
                break;

            case SlotMachineResultType.Win8:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Chest;
                break;
        }
        return wheelIcons;
    }

    /// <summary>
    /// Waits each frame until the camera pauses on the slot, then stops the wheels in index order,
    /// waiting for each to report Stopped. Once the win animation and its particles finish, it
    /// returns the sign to idle and clears IsSpinning. It then restores the GUI, waits for the
    /// token countdown, invokes OnFinishSpin and releases the input lock last.
    /// </summary>
    private IEnumerator DisplayResults()
    {
        JellySingletonHolder<CameraManager, CameraManager>.Instance.PlaySlotResultAnimation();
        while (!JellySingletonHolder<CameraManager, CameraManager>.Instance.PausedZoomOnSlot)
        {
            yield return new WaitForEndOfFrame();
        }
        JellySingletonHolder<DailySpin, DailySpin>.Instance.SetDustVisibility(false);
        // STOP WHEELS
        for (int wheelIndex = Wheels.Count - 1, i = 0; i < Wheels.Count; i++)
        {
            Wheels[i].StopSpinning(_wheelIcons[i]);
            while (Wheels[i].WheelState != SlotMachineWheel.WheelStateType.Stopped)
            {
                yield return new WaitForEndOfFrame();
            }
            JellySingletonHolder<CameraManager, CameraManager>.Instance.PlaySlotResultAnimation();

            if (i == Wheels.Count - 1)
            {
                AudioManager.Instance.StopFXLoop();
                ChangeSignState(SignStateType.Win);
                // Win8 gets the big-win sound and, later, confetti; every other result gets the
                // small-win sound.
                AudioManager.Instance.PlayFX(_result == SlotMachineResultType.Win8 ? AudioManager.SoundFXType.DailyBigWin : AudioManager.SoundFXType.DailySmallWin);
            }
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyReelStop);
            if (i == wheelIndex)
            {
                yield return new WaitForSeconds(0.3f);
                StartCoroutine(PlayDrumGlowEffect());
                yield return new WaitForSeconds(1f);
            }
            else
            {
                yield return new WaitForSeconds(TimeBetweenWheelResults);
            }
        }

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
        _slotMachineAnimations.PlayWinAnimation(_prize);
        JellySingletonHolder<CameraManager, CameraManager>.Instance.PlaySlotResultAnimation();

        if (_result == SlotMachineResultType.Win8)
        {
            JellySingletonHolder<ConfettiEffect, ConfettiEffect>.Instance.PlayEffect();
        }

        JellySingletonHolder<DailySpin, DailySpin>.Instance.SetDustVisibility(true);
        // Polls every frame until the win animation and both coin particle systems have stopped.
        while (_slotMachineAnimations.GetComponent<Animation>().isPlaying || _slotMachineAnimations.CoinFlowParticles.isPlaying ||  _slotMachineAnimations.CoinParticles.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        StopDrumGlowEffect();
        ChangeSignState(SignStateType.Idle);
        IsSpinning = false;
        // The stack is usable only with tokens left and no free coin showing; 2 tokens with the
        // free coin visible keep it unusable.
        CoinStack.Usable = CoinCount > 0 && (FreeCoin == null || !FreeCoin.gameObject.activeSelf);
        ShowAndUpdateButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        // Yielding on the countdown delays the side menu, the callback and the unlock until the
        // countdown finishes.
        yield return StartCoroutine(TokenCountdown.Instance.Show());
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();

        HandleGlow.SetHandleGlowVisibility(CoinCount > 0);
        if (OnFinishSpin != null)
        {
            OnFinishSpin();
        }

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();

        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    public void ShowAndUpdateButton()
    {
        SlotMachineButton.Instance.ShowAndUpdateButton(CoinCount);
    }

    /// <summary>
    /// Drives the drag only between OnTouchHandle and release, and never during a spin. A release
    /// is a tap if the press lasted under 0.5 s and moved the handle no more than 10%; any other
    /// release returns the handle. Reaching full rotation also ends the drag: an inserted coin
    /// spins, an empty stack with no free coin gives out-of-coins feedback, and the handle returns.
    /// </summary>
    private void Update()
    {
        if (IsSpinning)
        {
            return;
        }

        if (!_holdingHandle)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _holdingHandle = false;
            _draggedDistance = 0;

            if (!DidMoveHandle() && Time.time - _touchTime < TAP_TIME_LIMIT)
            {
                // Passing the Spin button state rules out the rewarded free-spin branch in
                // TapSpin.
                TapSpin(false, SlotMachineButton.ButtonState.Spin);
                return;
            }

            ReturnHandle();
            return;
        }

        if (Handle.transform.eulerAngles.x >= _handleMaxRotation.x)
        {
            _holdingHandle = false;

            if (InsertedCoin != null)
            {
                // Read before DestroyInsertedCoin deletes the free coin, so the analytics flag is
                // still correct.
                var isFreeCoin = FreeCoin != null && FreeCoin.gameObject.activeSelf;

                DestroyInsertedCoin();
                StartCoroutine(Spin(didPullHandle: true, isFreeCoin: isFreeCoin));
            }
            else if (!CoinStack.HasCoins())
            {
                var isFreeCoin = FreeCoin != null && FreeCoin.gameObject.activeSelf;

                if (!isFreeCoin)
                {
                    HandleOutOfCoins();
                }
            }

            // With coins still in the stack but none inserted, reaching full rotation only returns
            // the handle.
            ReturnHandle();
            return;
        }

        // Upward mouse motion adds to the drag: with a 200-pixel range, 50 pixels dragged gives
        // 0.25, a quarter of the way to full rotation.
        _draggedDistance += (Input.mousePosition.y - _lastTouchY);

        var distance = _draggedDistance / _maxDragDistance;
        RotateHandle(distance);

        _lastTouchY = Input.mousePosition.y;
    }

    /// <summary>
    /// Only clears the flag, so the glow pass in progress still finishes.
    /// </summary>
    private void StopDrumGlowEffect()
    {
        _isDrumGlowEffectPlaying = false;
    }

    #region Handle

    /// <summary>
    /// distance is the pulled fraction from 0 to 1; Vector3.Lerp clamps it, so an overshooting drag
    /// holds the handle at rest or fully pulled.
    /// </summary>
    public void RotateHandle(float distance)
    {
        Vector3 rotation = Vector3.Lerp(_initialHandleRotation, _handleMaxRotation, distance);
        Handle.transform.localEulerAngles = rotation;
    }

    public void PlayInsertCoinSound()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailySlotInsertCoin);
    }

    /// <summary>
    /// Picks the coin source in priority order: the free coin if it is showing and still granted,
    /// then the top stack coin, then a rewarded free spin when the button is in that state, and
    /// otherwise the no-spin feedback.
    /// </summary>
    public void TapSpin(bool clickedSpinButton, SlotMachineButton.ButtonState state)
    {
        // This lock is released when Spin replaces it, by OnNoSpin, or by the free and stack
        // paths if TryInsertCoin fails.
        _inputLock = MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, this.name, "Tab slot machine spin"));

        bool hasAFreeCoin = (FreeCoin != null) && FreeCoin.gameObject.activeSelf && HasFreeCoin;
        bool hasCoins = CoinStack.HasCoins();
        bool hasFreeRvTry = state == SlotMachineButton.ButtonState.RVFreeSpin;
        if (hasAFreeCoin)
        {
            StartCoroutine(OnHasFreeCoin(clickedSpinButton));
        }
        else if (hasCoins)
        {
            StartCoroutine(OnHasCoinInStack(clickedSpinButton));
        }
        else if (hasFreeRvTry)
        {
            OnHasFreeSpin(clickedSpinButton);
        }
        else
        {
            StartCoroutine(OnNoSpin());
        }
    }

    /// <summary>
    /// Inserts the free coin and marks the machine as spinning at once, so Update ignores drags;
    /// the handle drops after the coin animation plus 0.5 s.
    /// </summary>
    private IEnumerator OnHasFreeCoin(bool clickedSpinButton)
    {
        HandleGlow.SetHandleGlowVisibility (false);
        if (TryInsertCoin(FreeCoin))
        {
            IsSpinning = true;

            StartCoroutine(FreeCoin.InsertCoin());
            yield return new WaitForSeconds(FreeCoin.GetAnimationLength()+0.5f);


            OnSpinTapSpinEnd(isFreeCoin: true, clickedSpinButton: clickedSpinButton);
        }
        else
        {
            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }
    }

    /// <summary>
    /// Same flow as OnHasFreeCoin, but with the top stack coin and the stack's animation length.
    /// </summary>
    private IEnumerator OnHasCoinInStack(bool clickedSpinButton)
    {
        HandleGlow.SetHandleGlowVisibility(false);
        var coin = CoinStack.GetTopCoin();
        if (TryInsertCoin(coin))
        {
            IsSpinning = true;

            StartCoroutine(coin.InsertCoin());
            yield return new WaitForSeconds(CoinStack.GetTopCoinAnimationLength()+0.5f);

            OnSpinTapSpinEnd(isFreeCoin: false, clickedSpinButton: clickedSpinButton);
        }
        else
        {
            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }
    }

    /// <summary>
    /// There is no coin to insert, so the count goes up by one first; Spin's zero check then passes
    /// and its decrement brings the count back, for example 0 to 1 and back to 0.
    /// </summary>
    private void OnHasFreeSpin(bool clickedSpinButton)
    {
        ++CoinCount;
        HandleGlow.SetHandleGlowVisibility(false);
        IsSpinning = true;

        OnSpinTapSpinEnd(isFreeCoin:false, clickedSpinButton: clickedSpinButton);
    }
    
    /// <summary>
    /// Drops the handle fully, then returns it from the tween callback; after 0.6 s it gives
    /// out-of-coins feedback and releases TapSpin's lock.
    /// </summary>
    private IEnumerator OnNoSpin()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverPull);

        _handleValueToTween.OnTweenComplete = ReturnHandle;
        _handleValueToTween.Play(Handle.transform.localEulerAngles.x, _handleMaxRotation.x, DropHandleSpeed, Easing.EaseType.EaseOutBack);

        yield return new WaitForSeconds(0.6f);
        HandleOutOfCoins();

        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    /// <summary>
    /// Shared end of the tap paths: logs the spin as a button tap or a coin tap and drops the
    /// handle, and OnTapHandle then returns it and starts Spin.
    /// </summary>
    private void OnSpinTapSpinEnd(bool isFreeCoin, bool clickedSpinButton)
    {
        
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverPull);

        var analyticsExtraData = clickedSpinButton ? AnalyticsManager.ExtraData.DailySpinButton : AnalyticsManager.ExtraData.DailySpinCoin;
        AnalyticsManager.LogDailySpin(analyticsExtraData, isFreeCoin);

        _handleValueToTween.OnTweenComplete = OnTapHandle;
        _handleValueToTween.Play(Handle.transform.localEulerAngles.x, _handleMaxRotation.x, DropHandleSpeed, Easing.EaseType.EaseOutBack);
    }

    /// <summary>
    /// Escalates repeated attempts: the first three calls shake the spin button, and the fourth
    /// shows the no-coins popup and starts the count over.
    /// </summary>
    private void HandleOutOfCoins()
    {
        if (_outOfCoinsCounter < 3)
        {
            _outOfCoinsCounter += 1;

            JellySingletonHolder<SlotMachineButton, SlotMachineButton>.Instance.Shake();

        }
        else
        {
            _outOfCoinsCounter = 0;

            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.NoCoins, false, 2);
        }

        return;
    }

    /// <summary>
    /// Runs once the dropped handle reaches full rotation; IsSpinning is already true, so
    /// ReturnHandle jolts and delays the handle while Spin begins.
    /// </summary>
    private void OnTapHandle()
    {
        ReturnHandle();
        DestroyInsertedCoin();
        StartCoroutine(Spin());
    }

    /// <summary>
    /// The free coin is destroyed here, clearing both InsertedCoin and HasFreeCoin; a stack coin
    /// goes to CoinStack.DestroyCoin, and InsertedCoin is not reset in this method.
    /// </summary>
    private void DestroyInsertedCoin()
    {
        if (InsertedCoin == null)
        {
            return;
        }

        if (InsertedCoin == FreeCoin)
        {
            Destroy(InsertedCoin.gameObject);
            InsertedCoin = null;
            HasFreeCoin = false;
            return;
        }

        CoinStack.DestroyCoin(InsertedCoin);
    }

    #endregion

    #region TouchHandlers

    /// <returns><c>true</c> if did move otherwise, <c>false</c>.</returns>
    private bool DidMoveHandle()
    {
        // Divides the handle's x angle by the full-pull angle: with a 90-degree maximum, 9 degrees
        // gives 0.1 and still counts as not moved, while 10 degrees counts as moved.
        return Handle.transform.localEulerAngles.x / _handleMaxRotation.x > 0.1f;
    }

    /// <summary>
    /// Starts a drag unless the handle is still returning, recording when and where the press
    /// began.
    /// </summary>
    public void OnTouchHandle()
    {
        if (_handleReturning)
        {
            return;
        }

        _touchTime = Time.time;
        _holdingHandle = true;
        _lastTouchY = Input.mousePosition.y;
        HandleGlow.SetHandleGlowVisibility(false);
    }

    #endregion

    #region Drum Glow

    /// <summary>
    /// Plays the Move clip forward from its start, or backward from its end by setting its speed to
    /// −1.
    /// </summary>
    public void Move(bool reversed)
    {
        if (!reversed)
        {
            GetComponent<Animation>()[MoveAnimationName].time = 0;
            GetComponent<Animation>()[MoveAnimationName].speed = 1;
            GetComponent<Animation>().Play(MoveAnimationName);
        }
        else
        {
            GetComponent<Animation>()[MoveAnimationName].time = GetComponent<Animation>()[MoveAnimationName].clip.length;
            GetComponent<Animation>()[MoveAnimationName].speed = -1;
            GetComponent<Animation>().Play(MoveAnimationName);
        }
    }

    /// <summary>
    /// Repeats the three-drum glow with 0.2 s between passes until StopDrumGlowEffect clears the
    /// flag; StopAllCoroutines also ends it.
    /// </summary>
    private IEnumerator PlayDrumGlowEffect()
    {
        _isDrumGlowEffectPlaying = true;

        while (_isDrumGlowEffectPlaying)
        {
            yield return StartCoroutine(PlayDrumGlow());
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Lights the drums in turn: each one rises over GlowTweenTime and starts fading as the next
    /// one rises, so a GlowTweenTime of 0.1 gives 0.3 s per pass.
    /// </summary>
    private IEnumerator PlayDrumGlow()
    {
        _drumGlowTween1.Play(0f, 1f, GlowTweenTime, Easing.EaseType.EaseOutBack);
        yield return new WaitForSeconds(GlowTweenTime);
        _drumGlowTween1.Play(1f, 0f, GlowTweenTime, Easing.EaseType.EaseOutBack);

        _drumGlowTween2.Play(0f, 1f, GlowTweenTime, Easing.EaseType.EaseOutBack);
        yield return new WaitForSeconds(GlowTweenTime);
        _drumGlowTween2.Play(1f, 0f, GlowTweenTime, Easing.EaseType.EaseOutBack);

        _drumGlowTween3.Play(0f, 1f, GlowTweenTime, Easing.EaseType.EaseOutBack);
        yield return new WaitForSeconds(GlowTweenTime);
        _drumGlowTween3.Play(1f, 0f, GlowTweenTime, Easing.EaseType.EaseOutBack);
    }

    /// <summary>
    /// Color is a struct, so changing the parameter's alpha leaves the cached base color untouched,
    /// and only the material receives the new alpha.
    /// </summary>
    private void SetDrumGlowAlpha(Renderer drumGlow, Color color, float value)
    {
        color.a = value;
        drumGlow.material.color = color;
    }

    private void OnDrumGlow1Changed(float value)
    {
        SetDrumGlowAlpha(DrumGlow1, _drumGlowColor1, value);
    }

    private void OnDrumGlow2Changed(float value)
    {
        SetDrumGlowAlpha(DrumGlow2, _drumGlowColor2, value);
    }

    private void OnDrumGlow3Changed(float value)
    {
        SetDrumGlowAlpha(DrumGlow3, _drumGlowColor3, value);
    }

    #endregion

    #region Cheat

    /// <summary>
    /// Requests cheat tokens from the server only when the client configuration is marked as
    /// development.
    /// </summary>
    private void GetCheatTokens()
    {
        bool isDevelopment = PirateKingsConfigurationEditor.PirateKingsClientMasterConfiguration.Instance.IsDevelopment;
        if (!isDevelopment)
        {
            return;
        }

        CkmClient.Cheat(OnCheatCallback);
    }

    private void GetCheatDailyToken()
    {

    }

    /// <summary>
    /// A valid response adds three tokens; either way, stack usability is recomputed by the same
    /// rule used at the end of DisplayResults.
    /// </summary>
    private void OnCheatCallback(BaseServerResponse baseServerResponse)
    {
        if (baseServerResponse.IsValid)
        {
            AddCoins(3);
        }

        CoinStack.Usable = CoinCount > 0 && (FreeCoin == null || !FreeCoin.gameObject.activeSelf);
    }

    #endregion

    #region Property

    /// <summary>
    /// Shorthand for the client held by the service locator, read again on every access.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }

    #endregion
}
