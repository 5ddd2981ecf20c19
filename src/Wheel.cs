/*
 * Runs a prize wheel: it spins the wheel through a tween-driven state machine, plays the effects
 * for the landed segment, and reskins the wheel when the player's island level changes. Start
 * wires the ValueToTween callbacks, and each finished tween calls WheelValueTweenHandler, which
 * moves _currentSpinState from FirstSpin through MidSpin and PreEnd to End. ReceiveResult must
 * supply the server response after the spin starts, or MidSpin keeps looping. The End state cleans
 * up and runs PlayResultFx, which branches on the segment type and then dispatches the end signal
 * and OnFinishSpin. An island change loads a wheel package and then applies the new skin at once,
 * animates a switch, or queues that switch.
 */
using System;
using System.Collections;
using I2.Loc;
using MideRel;
using MideRel.Extensions;
using PirateKings;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using PirateKings.Game.Wheel.AutoSpin;
using PirateKings.Input;
using Smackware.Promises;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

/// <summary>
/// Start fetches this component with GetComponent and drives every spin phase through it.
/// </summary>
[RequireComponent(typeof(ValueToTween))]
public class Wheel : JellySingleton<IWheel, Wheel>, IWheel
{
    /// <summary>
    /// Fallback colour for ColorBlurEffect when BlurColorLevels has no entry for the current island
    /// level.
    /// </summary>
    [SerializeField] private Color _defaultWheelBlurColor = new Color(0, 0, 0, 0);
    /// <summary>
    /// Multiplies every spin-phase duration through SpinSpeedFactor when _isFastSpin is set. With
    /// 0.5, one inner round of 0.3 s takes 0.15 s.
    /// </summary>
    [SerializeField] private float _fastSpinSpeedFactor = 0.5f;
    [SerializeField] private float _normalSpinSpeedFactor = 1;
    /// <summary>
    /// Minimum spin time that StartNormalSpin restores. MidSpin keeps adding rounds until this many
    /// seconds have passed since _spinStartTime.
    /// </summary>
    private const float REGULAR_SPIN_MIN_SECS = 2;

    /// <summary>
    /// Labels that getSpintType writes into the spin trace log entry.
    /// </summary>
    private const string SPIN_TYPE_REGULAR = "Regular";
    private const string SPIN_TYPE_FAST = "Fast";
    private const string SPIN_TYPE_AUTO = "Auto";

    /// <summary>
    /// Set by SendForthShieldFlowFinished. The shield branch of PlayResultFx polls it and resets it
    /// to false once it has seen it.
    /// </summary>
    private bool _hasSendForthShieldFinished;

    public int Cheat { get; set; }

    public const int WHEEL_CHEAT_DISABLED = -1;
    /// <summary>
    /// The pre-spin and first-spin durations are in seconds and are scaled by SpinSpeedFactor
    /// before use.
    /// </summary>
    private const float PRE_SPIN_ANIMATION_DURATION = .5f;
    private const float FIRST_SPIN_ANIMATION_DURATION = .15f;

    /// <summary>
    /// Number of full 360-degree rounds MidSpin must play before the wheel may stop. The result and
    /// the minimum spin time are also required.
    /// </summary>
    public int InnerSpinCount = 6;
    /// <summary>
    /// Seconds per inner round before SpinSpeedFactor is applied. FinalSpinLength is the duration
    /// of the last round, scaled the same way.
    /// </summary>
    public float InnerSpinLength = 0.3f;
    public float FinalSpinLength = 2;
    /// <summary>
    /// Minimum spin time for the current spin. StartFastSpin sets it from its argument and
    /// StartNormalSpin resets it to REGULAR_SPIN_MIN_SECS.
    /// </summary>
    private float _minimumSpinTime = REGULAR_SPIN_MIN_SECS;
    public float CoinFlowSpeed = 3;
    /// <summary>
    /// Degrees by which the PreSpin handler turns the container. The negative default turns it back
    /// by 5 degrees before the first round.
    /// </summary>
    public float StartSpinAngleMove = -5;
    public float EndSpinAngleMoveChance = 0.3f;
    public float EndSpinMinAngleMove = 15;
    public float EndSpinMaxAngleMove = 30;

    /// <summary>
    /// These must match clip names in _wheelAnimations, or the stop name known to
    /// _wheelContainerAnimation, for Play, Stop and the indexers to find them.
    /// </summary>
    private const string AUTO_SPIN_WHEEL_STOP_NAME = "AutoSpinWheelStop";
    private const string WHEEL_ANIMATION_BUTTON_HIDE_NAME = "ButtonHide";
    private const string WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME = "OnlyWheelHide";
    private const string WHEEL_SWITCH_ANIMATION_SHOW_DARK_FOREGROUND_NAME = "WheelSwitchShowDarkForground";
    private const string WHEEL_SWITCH_ANIMATION_SHAKE_NAME = "FullWheelShake";
    private const string WHEEL_AUTO_SPIN_ANIMATION_WAGON_EFFECT_NAME = "WagonEffect2";

    /// <summary>
    /// Every non-null renderer here receives the shared wheel material in
    /// ChangeBaseRendererMaterial. Null entries are logged and skipped.
    /// </summary>
    [SerializeField] private UnityEngine.Renderer[] _wheelSkinRenderers;
    [SerializeField] private UnityEngine.Renderer _topDecalsRenderer;
    [SerializeField] private WheelSegments _wheelSegments;
    [SerializeField] private WheelSwitchOverlay _wheelSwitchOverlay;
    [SerializeField] private WheelBaseSwitchAnimator _wheelSwitchBaseAnimator;
    [SerializeField] private Animation _wheelAnimations;
    [SerializeField] private WheelContainerAnimation _wheelContainerAnimation;
    [SerializeField] private WagonEffectContainer _fastSpinBlurEffect;

    /// <summary>
    /// Holds a switch that waits for a transition to finish. A new queue call replaces any earlier
    /// target, and PlayQueuedWheelSwitchAnimation consumes it and clears it.
    /// </summary>
    private WheelSwitchTarget _queuedWheelSwitchTarget;

    /// <summary>
    /// Groups the economy and the two textures of a pending switch so they can be applied together
    /// later.
    /// </summary>
    private class WheelSwitchTarget
    {
        public Texture2D WheelTexture;
        public Texture2D DecalTexture;
        public WheelEconomy WheelEconomy;
    }

    public GameObject WheelBase;
    /// <summary>
    /// FormerlySerializedAs keeps the values already stored in scenes and prefabs under the older
    /// field name.
    /// </summary>
    [FormerlySerializedAs("WheelMesh")] [SerializeField] private Transform _wheelMesh;
    public UnityEngine.Transform WheelMeshContainer;
    public WheelSlotGlow WheelSlotGlow;
    public ParticleSystem CoinExplosionParticles;
    public ParticleSystem CoinExplosionBackgroundParticles;
    [FormerlySerializedAs("AnimationContainer")] [SerializeField] private Transform _animationContainer;

    /// <summary>
    /// Raised at the very end of PlayResultFx with the landed segment's economy, after the spin-end
    /// signal.
    /// </summary>
    public event Action<WheelSegmentEconomy> OnFinishSpin;
    public event Action OnFinishSwitchAnimation;
    /// <summary>
    /// Raised at the start of PlayResultFx, before any branch-specific effect plays.
    /// </summary>
    public event Action<WheelSegmentEconomy> OnResultFxStarted;

    /// <summary>
    /// Cached visibility flags. SetWheelVisibility and SetButtonVisibility return early when the
    /// requested state equals these, so the hide clip is not replayed.
    /// </summary>
    private bool _isButtonVisible = true;
    private bool _isWheelVisible = true;

    #region Properties

    public Transform WheelMesh
    {
        get { return _wheelMesh; }
    }

    public Transform AnimationContainer
    {
        get { return _animationContainer; }
    }

    #endregion

    /// <summary>
    /// A single tween is reused for every spin phase. Each phase reassigns OnValueChanged to rotate
    /// either the mesh or the container, and each completion re-enters WheelValueTweenHandler.
    /// </summary>
    private ValueToTween _valueTween;

    /// <summary>
    /// Counts spins started during this component's lifetime. From the third spin on the slot nav
    /// button is hidden, and from _spinsToHideMapNavBtn on the map nav button is hidden.
    /// </summary>
    private int _pressCount;
    private int _spinsToHideMapNavBtn;

    private SpinBar _spinBar;

    public SpinBar SpinBar
    {
        get
        {
            // The SpinBar is looked up lazily among the children, inactive ones included, and the
            // first one found is cached. If none exists this stays null and the search runs again
            // on the next access.
            if (_spinBar == null)
            {
                SpinBar[] spinBars = GetComponentsInChildren<SpinBar>(true);
                if (spinBars.Length > 0)
                {
                    _spinBar = spinBars[0];
                }
            }
            return _spinBar;
        }
    }

    /// <summary>
    /// Indexed by island level minus one, so level 1 uses element 0.
    /// </summary>
    public Color[] BlurColorLevels;
    private int _lastIslandLevel;

    #region Spin state vars

    /// <summary>
    /// Inner rounds played in the current MidSpin phase. StartSpinning resets it to zero.
    /// </summary>
    private int _spinCount;
    private bool _isFastSpin;
    private float _spinStartTime;
    /// <summary>
    /// Null from StartSpinning until ReceiveResult stores a response. While it is null, MidSpin
    /// keeps spinning.
    /// </summary>
    private SpinWheelResponse _result;

    /// <summary>
    /// The states follow one another in the listed order during a spin. The field default, PreSpin,
    /// is the value before the first spin.
    /// </summary>
    enum WheelSpinState
    {
        PreSpin,
        FirstSpin,
        MidSpin,
        PreEnd,
        End
    }

    #endregion

    public SpecialWinEffect SpecialWinEffect_1;
    public SpecialWinEffect SpecialWinEffect_2;

    [FormerlySerializedAs("WheelButton")] [SerializeField] private Button _wheelButton;
    public Button WheelButton
    {
        get { return _wheelButton; }
        set { _wheelButton = value; }
    }

    public WheelBlurEffect WhiteBlurEffect;
    public WheelBlurEffect ColorBlurEffect;
    private float _randomEndAngle;
    private WheelSpinState _currentSpinState;

    public event Action<bool> OnSpinStarterd;

    public bool AddedShield { get; private set; }

    /// <summary>
    /// True only in FirstSpin, MidSpin and PreEnd. Both the initial PreSpin state and End count as
    /// not spinning.
    /// </summary>
    public bool IsSpinning
    {
        get
        {
            return _currentSpinState != WheelSpinState.End &&
                   !(_currentSpinState == WheelSpinState.PreSpin);
        }
    }

    /// <summary>
    /// Both signals are resolved from the gameplay context on every access rather than cached.
    /// </summary>
    private WheelSpinStartSignal SpinStartSignal
    {
        get { return JellyServiceLocator.GameplayContext.GetInstance<WheelSpinStartSignal>(); }
    }

    private WheelSpinEndSignal SpinEndSignal
    {
        get { return JellyServiceLocator.GameplayContext.GetInstance<WheelSpinEndSignal>(); }
    }

    private float _resultAngle;
    /// <summary>
    /// The economy last applied. GetFirstDifferentSlot compares it with a target economy to pick
    /// the slot a switch animation emphasises.
    /// </summary>
    private WheelEconomy _currentEconomy;
    /// <summary>
    /// The skin texture currently shown. It is passed to the overlay as the old look during a
    /// switch.
    /// </summary>
    private Texture2D _currentWheelSkin;

    public bool IsPlayingSwitchAnimation { get; private set; }
    private InputLockObject _inputLock;

    /// <summary>
    /// All setup happens in Start, which only runs it once GameManager is initialised.
    /// </summary>
    public override void Init()
    {

    }

    /// <summary>
    /// Turns the wheel to the emphasised slot and ducks the music. The base animator hides the
    /// wheel, the overlay then animates the slice change, and the real wheel returns with the new
    /// skin and economy. The returned promise mirrors the overlay's full animation.
    /// </summary>
    public Promise SwitchWheelWithAnimation(WheelEconomy newEconomy, Texture2D wheelTexture, Texture2D topDecalsTexture,
        int emphasizedSlot)
    {
        AlignToSegmentImmediate(emphasizedSlot);

        var realWheelGameObject = _wheelSegments.gameObject;

        Promise rootPromise = new Promise();

        // Captured before ducking, so the music can later be brought back to the exact earlier
        // level.
        var originalMusicVolume = AudioManager.Instance.MusicVolume;
        var currentAudioVolume = AudioManager.Instance.AudioVolume;

        WheelBaseSwitchAnimator.WheelBaseSwitchAnimationPromises basePromises =
            _wheelSwitchBaseAnimator.AnimateSwitch(wheelTexture, topDecalsTexture);

        // The music is ducked to at most 0.2. For example, 0.8 becomes 0.2, while 0.1 stays 0.1.
        float targetMusicVolume = Mathf.Min(0.2f, originalMusicVolume);
        int duration = 1;

        AudioManager.Instance.SetVolumesSmooth(currentAudioVolume, targetMusicVolume, duration);

        // Everything inside runs only after the base hide promise succeeds.
        basePromises.HidePromise.WhenSuccess(() =>
        {
            _wheelAnimations.Play(WHEEL_SWITCH_ANIMATION_SHOW_DARK_FOREGROUND_NAME);
            // The real wheel stays inactive while the overlay plays the switch in its place.
            realWheelGameObject.SetActive(false);
            WheelSwitchOverlay.SegmentSwitchPromises segmentSwitchPromises = _wheelSwitchOverlay.AnimateSwitch(emphasizedSlot,
                _currentEconomy, newEconomy, _currentWheelSkin, wheelTexture);

            Promise fullAnimationPromise = segmentSwitchPromises.FullAnimationPromise;
            Promise sliceSwitchPromise = segmentSwitchPromises.SliceSwitchPromise;

            // WhenAnyResult restores the real wheel with the new skin and economy whether the
            // overlay animation succeeds or fails.
            fullAnimationPromise.WhenAnyResult(() =>
            {
                _wheelSegments.ChangeSkin(wheelTexture);
                ApplyEconomyImmediate(newEconomy);
                realWheelGameObject.SetActive(true);
                ChangeSkinImmediate(wheelTexture, topDecalsTexture);
            });

            fullAnimationPromise.WhenSuccess(rootPromise.Succeed);
            fullAnimationPromise.WhenFail(rootPromise.Fail);

            // The full-wheel shake plays once the slice itself has switched.
            sliceSwitchPromise.WhenSuccess(() =>
            {
                _wheelAnimations.Play(WHEEL_SWITCH_ANIMATION_SHAKE_NAME);
            });

        });

        // Brings the music back to its original volume over 2 seconds after the switch succeeds.
        rootPromise.WhenSuccess(() =>
        {
            AudioManager.Instance.SetVolumesSmooth(currentAudioVolume, originalMusicVolume, 2);
        });

        return rootPromise;
    }

    /// <summary>
    /// Converts a segment index to degrees. For example, with 12 segments, segment 3 gives 360 * 3
    /// / 12 = 90.
    /// </summary>
    private float GetSegmentAngle(int segmentId)
    {
        return (360f * segmentId) / _wheelSegments.SegmentCount;
    }

    public void AlignToSegmentImmediate(int segmentId)
    {
        float angle = GetSegmentAngle(segmentId);
        // Negating the angle turns the mesh backwards by the segment's offset. The container is
        // zeroed so no pre-spin offset remains.
        WheelMesh.localEulerAngles = new Vector3(0, 0, -angle);
        WheelMeshContainer.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Keeps _currentEconomy in step with what the segments and container show, since later
    /// switch-slot choices read it.
    /// </summary>
    public void ApplyEconomyImmediate(WheelEconomy economy)
    {
        _wheelSegments.ApplyEconomy(economy);
        _wheelContainerAnimation.ApplyEconomy(economy);
        _currentEconomy = economy;
    }

    void Start()
    {
        // Without an initialised GameManager nothing below runs. No events are subscribed and
        // _valueTween stays unassigned.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        Cheat = WHEEL_CHEAT_DISABLED;

        // Reads the dynamic parameter with a default of "0". With 0, the map nav button hides on
        // the first spin while the cash collector is enabled. Convert.ToInt32 throws on a
        // non-numeric value.
        _spinsToHideMapNavBtn = Convert.ToInt32(LoginResponseContainer.LoginResponse.GetDynamicParameterByName(
            DynamicParameterStrings.SPINS_TO_CLOSE_MAP_NAV_BTN, "0"));

        TransitionManager.Instance.OnTransitionEnd += OnTransitionEnd;
        CkmClient.OnPlayerIslandLevelChanged += OnPlayerIslandLevelChangedCallback;
        LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
        SubscribeToSendForthShieldFinishedEvent();

        _valueTween = GetComponent<ValueToTween>();

        // From here on, each tween completion re-enters the spin state machine, and each tween
        // step rotates the mesh until a phase changes the callback.
        _valueTween.OnValueChanged = WheelRotationChange;
        _valueTween.OnTweenComplete = WheelValueTweenHandler;

        WhiteBlurEffect.Init();
        ColorBlurEffect.Init();

        _wheelContainerAnimation.Init(CkmClient.LatestWheelEconomy);
        // Half weight on layer 1 lets the button-hide clip blend over clips playing on the default
        // layer.
        _wheelAnimations[WHEEL_ANIMATION_BUTTON_HIDE_NAME].weight = 0.5f;
        _wheelAnimations[WHEEL_ANIMATION_BUTTON_HIDE_NAME].layer = 1; //Ensures that the other animation won't interfere with this animation (like pressing play idle, while button is hidden

        ApplyEconomyImmediate(CkmClient.LatestWheelEconomy);
        MideRel.JellyServiceLocator.GameplayEventBus.ReportWheelInitiated();
    }

    /// <summary>
    /// Re-applies the latest economy whenever localisation fires, so the segments are rebuilt under
    /// the new language.
    /// </summary>
    private void LocalizationManagerOnLocalizeEvent()
    {
        ApplyEconomyImmediate(CkmClient.LatestWheelEconomy);
    }

    public void QueueWheelSwitchForNextWheelTransition(WheelEconomy targetEconomy, Texture2D targetWheelTexture,
        Texture2D targetDecalTexture)
    {
        // Replaces any previously queued target.
        _queuedWheelSwitchTarget = new WheelSwitchTarget()
        {
            WheelEconomy = targetEconomy,
            WheelTexture = targetWheelTexture,
            DecalTexture = targetDecalTexture
        };

        // The wheel is turned to the first differing slot at once, so it already shows that slot
        // before the queued animation plays.
        int switchSlot = _currentEconomy.GetFirstDifferentSlot(targetEconomy);
        AlignToSegmentImmediate(switchSlot);
    }

    public bool HasQueuedWheelSwitch
    {
        get { return _queuedWheelSwitchTarget != null; }
    }

    /// <summary>
    /// Returns null when nothing is queued, so callers must check for null. The queue is cleared
    /// before playing, so a second call cannot replay the same switch.
    /// </summary>
    public Promise PlayQueuedWheelSwitchAnimation()
    {
        if (_queuedWheelSwitchTarget == null)
        {
            Debugger.Log("Cannot play wheel switch animation - no target wheel state was queued", Debugger.LogLevelType.Warn);
            return null;
        }

        WheelEconomy economy = _queuedWheelSwitchTarget.WheelEconomy;
        Texture2D decalTexture = _queuedWheelSwitchTarget.DecalTexture;
        Texture2D wheelTexture = _queuedWheelSwitchTarget.WheelTexture;

        _queuedWheelSwitchTarget = null;

        return PlayWheelSwitchAnimation(economy, wheelTexture, decalTexture);
    }

    /// <summary>
    /// Locks all input for the duration of the switch. The lock is released and
    /// IsPlayingSwitchAnimation cleared on any result of the promise. The ended event is reported
    /// on any result.
    /// </summary>
    private Promise PlayWheelSwitchAnimation(WheelEconomy economy, Texture2D wheelTexture, Texture2D decalTexture)
    {
        JellyServiceLocator.AnimationsEventBus.ReportWheelSwitchAnimationStarted();

        IsPlayingSwitchAnimation = true;
        // InputMode.None blocks all input. The lock is kept in _inputLock so the promise callback
        // can release it.
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "PlayWheelSwitchAnimation", false));

        // The slot is recomputed from _currentEconomy, which may differ from the slot chosen when
        // the switch was queued.
        int switchSlot = _currentEconomy.GetFirstDifferentSlot(economy);
        var promise = SwitchWheelWithAnimation(economy, wheelTexture, decalTexture, switchSlot);

        promise.WhenAnyResult(() =>
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        });

        promise.WhenAnyResult(() =>
        {
            IsPlayingSwitchAnimation = false;
        });

        promise.WhenAnyResult(() =>
        {
            JellyServiceLocator.AnimationsEventBus.ReportWheelSwitchAnimationEnded();
        });

        // Raised synchronously as soon as the animation has been started. Completion is signalled
        // through the returned promise.
        if (OnFinishSwitchAnimation != null)
        {
            OnFinishSwitchAnimation();
        }

        return promise;
    }

    private void OnTransitionEnd(TransitionManager.TransitionState transitionState)
    {
        // Clears the coin particles at the end of every transition.
        CoinExplosionParticles.Clear();
    }

    /// <summary>
    /// Activates the wheel and its base, shows the wheel, then presses the wheel button in code.
    /// </summary>
    public void FirstTimeMessage()
    {
        gameObject.SetActive(true);
        WheelBase.SetActive(true);
        ShowWheel();
        WheelButton.Press();
    }

    void OnPlayerIslandLevelChangedCallback(PlayerIsland newIsland, WheelEconomy newEconomy)
    {

        // An identical economy leads to an immediate reskin without an animation. A different one
        // makes AdjustToIsland animate or queue a switch.
        bool isIdentical = WheelEconomy.IsIdentical(newEconomy, _currentEconomy);

        AdjustToIsland(newIsland, newEconomy, isIdentical);
    }

    #region Wheel BG\Theme

    public void AdjustToIsland(PlayerIsland island, WheelEconomy economy, bool immediate)
    {
        // The coroutine is hosted by GameManager rather than by this component.
        GameManager.Instance.StartCoroutineHelper(AdjustToIslandCoro(island, economy, immediate));
    }

    /// <summary>
    /// Builds fresh material instances on each call. The same wheel material is shared by the base
    /// renderers and all the segments.
    /// </summary>
    public void ChangeSkinImmediate(Texture2D wheelTexture, Texture2D topDecalsTexture)
    {
        _currentWheelSkin = wheelTexture;

        Material wheelMaterial = CreateWheelMaterial(wheelTexture);
        Material topDecalsMaterial = CreateDecalMaterial(topDecalsTexture);

        ChangeBaseRendererMaterial(wheelMaterial);
        ChangeTopDecalsMaterial(topDecalsMaterial);

        ChangeMaterialForAllWheelSegments(wheelMaterial);
    }

    private Material CreateWheelMaterial(Texture2D wheelTexture)
    {
        // Cloning the first segment's material keeps its shader and settings, and only the main
        // texture changes.
        Material wheelMaterial = new Material(_wheelSegments.GetFirstSegmentMaterial());
        wheelMaterial.mainTexture = wheelTexture;

        return wheelMaterial;
    }

    private Material CreateDecalMaterial(Texture2D topDecalsTexture)
    {
        // Reading Renderer.material yields a per-renderer instance, and a further copy of it
        // carries the new decal texture.
        Material topDecalsMaterial = new Material(_topDecalsRenderer.material);
        topDecalsMaterial.mainTexture = topDecalsTexture;

        return topDecalsMaterial;
    }

    private void ChangeMaterialForAllWheelSegments(Material wheelMaterial)
    {
        if (_wheelSegments == null)
        {
            Debugger.Log("Cannot set skin for segments: _wheelSegments is null", Debugger.LogLevelType.Error);
            return;
        }

        _wheelSegments.ChangeSkin(wheelMaterial);
    }

    private void ChangeTopDecalsMaterial(Material topDecalsMaterial)
    {
        if (_topDecalsRenderer == null)
        {
            Debugger.Log("Cannot set decals skin: _topDecalsRenderer is null", Debugger.LogLevelType.Error);
            return;
        }

        _topDecalsRenderer.sharedMaterial = topDecalsMaterial;
    }

    private void ChangeBaseRendererMaterial(Material wheelMaterial)
    {
        if (_wheelSkinRenderers == null)
        {
            Debugger.Log("Cannot set wheel skin: _wheelSkinRenderers is null", Debugger.LogLevelType.Error);
            return;
        }

        for (int i = 0; i < _wheelSkinRenderers.Length; i++)
        {
            UnityEngine.Renderer wheelRenderer = _wheelSkinRenderers[i];

            if (wheelRenderer == null)
            {
                Debugger.Log("Cannot set wheel skin for one of the wheel renderers, one of the renderers is null", Debugger.LogLevelType.Error);
                continue;
            }

            wheelRenderer.sharedMaterial = wheelMaterial;
        }
    }

    /// <summary>
    /// Waits for the island's wheel package. It then applies the skin directly when immediate is
    /// set, animates the switch when no transition is running, or queues it for
    /// PlayQueuedWheelSwitchAnimation otherwise.
    /// </summary>
    IEnumerator AdjustToIslandCoro(PlayerIsland island, WheelEconomy economy, bool immediate)
    {
        // The island level is recorded before the package load is awaited.
        _lastIslandLevel = island.Level;

        var resourceManager = JellyServiceLocator.ResourceManager;

        var coroutineService = JellyServiceLocator.CoroutineService;

        IslandWheelBundlePackage package = null;

        yield return coroutineService.StartCoroutine(
            resourceManager.GetIslandData<IslandWheelBundlePackage>(island.Level,
                assetPackage => { package = assetPackage; }));

        if (immediate)
        {
            AdjustToIslandImmediate(economy, package.WheelSkin, package.WheelDecals);
        }
        else
        {
            if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Idle)
            {
                PlayWheelSwitchAnimation(economy, package.WheelSkin, package.WheelDecals);
            }
            else
            {
                QueueWheelSwitchForNextWheelTransition(economy, package.WheelSkin, package.WheelDecals);
            }
        }

        AdjustWheelBlurColorToIsland(island.Level);

        // Unloads assets that are no longer referenced, such as textures and materials replaced by
        // the new skin.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// For example, with three colours, level 1 uses BlurColorLevels[0], while level 4 falls back
    /// to _defaultWheelBlurColor.
    /// </summary>
    private void AdjustWheelBlurColorToIsland(int islandLevel)
    {
        int index = islandLevel - 1;
        Color blurColor;
        if (BlurColorLevels != null && BlurColorLevels.Length > index)
        {
            blurColor = BlurColorLevels[index];
        }
        else
        {
            blurColor = _defaultWheelBlurColor;
        }

        ColorBlurEffect.SetColor(blurColor);
    }

    private void AdjustToIslandImmediate(WheelEconomy economy, Texture2D wheelSkin, Texture2D decalsSkin)
    {
        ChangeSkinImmediate(wheelSkin, decalsSkin);
        ApplyEconomyImmediate(economy);
    }

    #endregion

    /// <summary>
    /// The caller chooses the minimum spin time, and the fast speed factor and the wagon effect are
    /// used.
    /// </summary>
    public void StartFastSpin(float minSpinTimeSecs)
    {
        _minimumSpinTime = minSpinTimeSecs;
        StartSpinning();
    }

    public void StartNormalSpin()
    {
        _minimumSpinTime = REGULAR_SPIN_MIN_SECS;
        StartSpinning(false);
    }

    /// <summary>
    /// Sets the state to FirstSpin and calls the handler directly, so the PreSpin handler is
    /// skipped on this path. _result is cleared, so ReceiveResult must come after this call for its
    /// response to count.
    /// </summary>
    void StartSpinning(bool isFastSpin = true)
    {
        this.SpinStartSignal.Dispatch();

        _isFastSpin = isFastSpin;

        OnSpinStarterd.SafeInvoke(_isFastSpin);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelSpinLoop, true, 0f, 1f);
        _currentSpinState = WheelSpinState.FirstSpin;
        _spinCount = 0;
        _spinStartTime = Time.time;
        _result = null;
        SpinBar.SpinStarted();
        WheelValueTweenHandler();
        _pressCount++;
        UpdateDailyReminder();
        if (IslandCashCollector.Instance.IsEnabled)
        {
            UpdateMapNavButton();
        }
    }

    /// <summary>
    /// Hides the slot nav button from the third spin on, but only while it is visible.
    /// </summary>
    private void UpdateDailyReminder()
    {
        if (_pressCount >= 3 && GUIManager.Instance.SlotNavButton != null &&
            GUIManager.Instance.SlotNavButton.GuiScaler != null &&
            GUIManager.Instance.SlotNavButton.GuiScaler.IsVisible)
        {
            GUIManager.Instance.SlotNavButton.Hide();
        }
    }

    /// <summary>
    /// Hides the map nav button once the spin count reaches the dynamic threshold read in Start.
    /// </summary>
    private void UpdateMapNavButton()
    {
        if (_pressCount >= _spinsToHideMapNavBtn && GUIManager.Instance.MapNavButton != null &&
            GUIManager.Instance.MapNavButton.GuiScaler != null &&
            GUIManager.Instance.MapNavButton.GuiScaler.IsVisible)
        {
            GUIManager.Instance.MapNavButton.Hide();
        }
    }

    /// <summary>
    /// Fast spins fade the wagon blur in and play its clip. StopWagonEffect fades it out for the
    /// final round, and HideWagonEffect stops the clip and hides it at once.
    /// </summary>
    private void PlayWagonEffect()
    {
        _fastSpinBlurEffect.FadeIn();
        _wheelAnimations.Play(WHEEL_AUTO_SPIN_ANIMATION_WAGON_EFFECT_NAME);
    }

    private void StopWagonEffect()
    {
        _fastSpinBlurEffect.FadeOut();
    }

    private void HideWagonEffect()
    {
        _wheelAnimations.Stop(WHEEL_AUTO_SPIN_ANIMATION_WAGON_EFFECT_NAME);
        _fastSpinBlurEffect.IsVisible = false;
    }

    /// <summary>
    /// Each state handler either starts the next tween or changes the state. An unknown state
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public void WheelValueTweenHandler()
    {
        switch (_currentSpinState)
        {
            case WheelSpinState.PreSpin:
                WheelValueTweenHandlerPreSpin();
                break;
            case WheelSpinState.FirstSpin:
                WheelValueTweenHandlerFirstSpin();
                break;
            case WheelSpinState.MidSpin:
                WheelValueTweenHandlerMidSpin();
                break;
            case WheelSpinState.PreEnd:
                WheelValueTweenHandlerPreEnd();
                break;
            case WheelSpinState.End:
                WheelValueTweenHandlerEnd();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Only moves the state to End without starting a tween. The End handler runs on the next call
    /// to WheelValueTweenHandler.
    /// </summary>
    private void WheelValueTweenHandlerPreEnd()
    {
        _currentSpinState = WheelSpinState.End;
    }

    private float SpinSpeedFactor
    {
        get { return _isFastSpin ? _fastSpinSpeedFactor : _normalSpinSpeedFactor; }
    }

    /// <summary>
    /// Rotates the container, not the mesh, by StartSpinAngleMove. For example, a container at 0
    /// degrees moves to -5 over 0.5 s at normal speed.
    /// </summary>
    private void WheelValueTweenHandlerPreSpin()
    {
        _valueTween.OnValueChanged = WheelContainerRotationChange;
        float angle = WheelMeshContainer.localEulerAngles.z;
        float time = PRE_SPIN_ANIMATION_DURATION * SpinSpeedFactor;
        _valueTween.Play(angle, angle + StartSpinAngleMove, time, Easing.EaseType.easeOutQuad, 0.0f, false);
        _currentSpinState = WheelSpinState.FirstSpin;
    }

    /// <summary>
    /// Starts both blur effects, white at full alpha and colour at half, and plays one fast
    /// easeOutExpo round of the mesh. The duration is 0.15 s at normal speed and 0.075 s with the
    /// default fast factor.
    /// </summary>
    private void WheelValueTweenHandlerFirstSpin()
    {
        WheelSlotGlow.ResetGlow();
        WhiteBlurEffect.gameObject.SetActive(true);
        ColorBlurEffect.gameObject.SetActive(true);
        WhiteBlurEffect.ResetAlpha();
        ColorBlurEffect.ResetAlpha();

        float time = FIRST_SPIN_ANIMATION_DURATION * SpinSpeedFactor;
        WhiteBlurEffect.Fade(1, time, Easing.EaseType.easeOutExpo);
        ColorBlurEffect.Fade(0.5f, time, Easing.EaseType.easeOutExpo);
        _valueTween.OnValueChanged = WheelRotationChange;
        _valueTween.Play(0, 360, time, Easing.EaseType.easeOutExpo, 0, false);
        _currentSpinState = WheelSpinState.MidSpin;

        if (_isFastSpin)
        {
            PlayWagonEffect();
        }
        else
        {
            HideWagonEffect();
        }
    }

    /// <summary>
    /// Stops only once a result has arrived, InnerSpinCount rounds are done and the minimum time
    /// has passed. For example, a result arriving after 4 rounds at 1.2 s keeps the wheel looping
    /// until 6 rounds and 2 s.
    /// </summary>
    private void WheelValueTweenHandlerMidSpin()
    {
        bool isResultReceived = _result != null;
        bool isInnerSpinsDone = _spinCount >= InnerSpinCount;
        bool isMinSpinTimeDone = Time.time - _spinStartTime >= _minimumSpinTime;

        bool shouldSpinAnotherRound = !(isResultReceived && isInnerSpinsDone && isMinSpinTimeDone);

        if (shouldSpinAnotherRound)
        {
            float time = InnerSpinLength * SpinSpeedFactor;
            _valueTween.OnValueChanged = WheelRotationChange;
            // Each round resets the mesh to zero and tweens from 0 to 360, so the visible angle
            // stays continuous between rounds.
            WheelMesh.localEulerAngles = Vector3.zero;
            _valueTween.Play(0, 360, time, Easing.EaseType.easeOutQuad, 0, false);
            _spinCount++;
        }
        else
        {
            StopWagonEffect();
            // The loop leaves index equal to _result.SlotId when that value is between 0 and
            // SegmentCount - 1, and equal to SegmentCount otherwise.
            int index = 0;
            for (; index < _wheelSegments.SegmentCount; index++)
            {
                if (index == _result.SlotId)
                {
                    break;
                }
            }

            float time = FinalSpinLength * SpinSpeedFactor;

            // Fast spins force the container to land on the named auto-spin stop, while normal
            // spins clear any such lock.
            if (_isFastSpin)
            {
                _wheelContainerAnimation.LockOnSpecificStop(AUTO_SPIN_WHEEL_STOP_NAME);
            }
            else
            {
                _wheelContainerAnimation.ClearStopLock();
            }

            _wheelContainerAnimation.SetSpeedFactor(SpinSpeedFactor);
            // The container animation handles landing on the result slot, while the mesh plays one
            // more full round.
            _wheelContainerAnimation.SetRoationBySlot(index);
            _currentSpinState = WheelSpinState.PreEnd;
            WhiteBlurEffect.Fade(0, 0.5f, Easing.EaseType.easeOutExpo);
            ColorBlurEffect.Fade(0, 0.5f, Easing.EaseType.easeOutExpo);
            _valueTween.OnValueChanged = WheelRotationChange;
            // The final round lasts FinalSpinLength times the factor: 2 s normally, 1 s with the
            // default fast factor.
            _valueTween.Play(0, 360, time, Easing.EaseType.easeInQuad, 0, false);

            _wheelContainerAnimation.ResetExtraAngle(time);
            AudioManager.Instance.StopFXLoop();
        }
    }

    /// <summary>
    /// Used both at the normal end and when ReceiveResult gets null. Setting End makes IsSpinning
    /// false, and the tween and the loop sound are stopped.
    /// </summary>
    private void PostSpinCleanup()
    {
        HideWagonEffect();
        AudioManager.Instance.StopFXLoop();
        WhiteBlurEffect.ResetAlpha();
        ColorBlurEffect.ResetAlpha();
        WhiteBlurEffect.gameObject.SetActive(false);
        ColorBlurEffect.gameObject.SetActive(false);
        _currentSpinState = WheelSpinState.End;
        _valueTween.Stop();
    }

    /// <summary>
    /// Cleans up before the result effects so that the blur, wagon effect and loop sound are gone
    /// while they play.
    /// </summary>
    private void WheelValueTweenHandlerEnd()
    {
        PostSpinCleanup();
        StartCoroutine(PlayResultFx());
    }

    /// <summary>
    /// Plays the glow, reports the result, and then runs a branch per segment type. Only after the
    /// branch finishes, including its waits, are modal input cleared, the end signal dispatched and
    /// OnFinishSpin raised. An unknown type throws before any of those.
    /// </summary>
    private IEnumerator PlayResultFx()
    {
        WheelSlotGlow.PlayGlowAnimation();

        WheelSegmentEconomy resultEconomy = GetLastResultSegmentEconomy();

        OnResultFxStarted.SafeInvoke(resultEconomy);

        if (resultEconomy.EconomyType == WheelEconomyType.Cash)
        {
            AchievementManager.OnCashGain(resultEconomy.Parameter1);
        }
        // Parameter1 is added to earnings for every segment type, not only for cash.
        AnalyticsManager.AddEarnings(resultEconomy.Parameter1);

        TraceLogTheSpinResults(resultEconomy);

        switch (resultEconomy.EconomyType)
        {
            // Restarts the background burst and emits a coin count tiered by the prize. The cash
            // display is then set from the latest player image.
            case WheelEconomyType.Cash:
                PlayRewardCashSound(resultEconomy.Parameter1);
                CoinExplosionBackgroundParticles.Stop();
                CoinExplosionBackgroundParticles.Play();
                CoinExplosionParticles.Clear();
                CoinExplosionParticles.Emit(ReturnAmountOfCoinsToEmit());
                GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
                break;
            // Waits 0.1 s, plays the effects, waits out the steal animation, starts the steal
            // sequence, waits 1 s, then releases the button.
            case WheelEconomyType.Steal:
                AnalyticsManager.LogStealStarted(false);
                StartCoroutine(IslandManager.Instance.SetStealIslands(_result.StealIslands));
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSteal);
                yield return new WaitForSeconds(0.1f);
                SpecialWinEffect_1.PlayEffect();
                SpecialWinEffect_2.PlayEffect();
                WheelAnimationManager.Instance.ShowWheelAnimation(WheelAnimationType.Steal);
                StartCoroutine(TalviVoBar.Instance.ShowParticles(1.9f));
                yield return
                    new WaitForSeconds(WheelAnimationManager.Instance.GetAnimationLength(WheelAnimationType.Steal));
                GameManager.Instance.BeginStealSequence(false);
                yield return new WaitForSeconds(1f);
                WheelButton.OnRelease();
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FlyToOtherIsland);
                break;
            // The attack target is traced when present. After 0.255 s the effects play, the button
            // is released and the attack sequence starts with the full response.
            case WheelEconomyType.Attack:
                if (_result.RandomAttackTarget != null)
                {
                    JellyServiceLocator.TraceLogManager.WriteEntry("Random target: FBID: " +
                                                                   _result.RandomAttackTarget.FBID + ",    Name: " +
                                                                   _result.RandomAttackTarget.Name);
                }

                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinAttack);
                AnalyticsManager.LogAttackStarted(false);
                
                yield return new WaitForSeconds(0.255f);
                SpecialWinEffect_1.PlayEffect();
                SpecialWinEffect_2.PlayEffect();
                WheelButton.OnRelease();
                AttackManager.Instance.BeginAttackSequence(_result, false);
                break;
            // Waits frame by frame for the spins animation to finish before refreshing the spin
            // bar.
            case WheelEconomyType.Spins:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins);
                SpecialWinEffect_1.PlayEffect();
                SpecialWinEffect_2.PlayEffect();
                WheelAnimationManager.Instance.ShowWheelAnimation(WheelAnimationType.Spins);
                while (WheelAnimationManager.Instance.IsPlaying(WheelAnimationType.Spins))
                {
                    yield return null;
                }
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill);
                SpinBar.UpdateSpinsBarVisual(GameManager.Instance.Spins);
                break;
            case WheelEconomyType.Shield:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinShield);
                SpecialWinEffect_1.PlayEffect();
                SpecialWinEffect_2.PlayEffect();
                WheelAnimationManager.Instance.ShowWheelAnimation(WheelAnimationType.Shield);
                float animationDuration = WheelAnimationManager.Instance.GetAnimationLength(WheelAnimationType.Shield);
                // For example, a 3 s shield animation shows the island shield at 2 s and updates
                // the shield count at 3 s.
                yield return new WaitForSeconds(animationDuration - 1f);
                if (AddedShield)
                {
                    IslandManager.Instance.PlayerIsland.Shield.FadeInOutShield(6f);
                }

                yield return new WaitForSeconds(1f);
                GUIManager.Instance.UpdateShields(CkmClient.LatestPlayerImage.Shields);
                while (WheelAnimationManager.Instance.IsPlaying(WheelAnimationType.Shield))
                {
                    yield return null;
                }

                bool alwaysEnabled = LoginResponseContainer.LoginResponse.Variables.fourth_shield_enabled;
                bool giftingEnabled = LoginResponseContainer.LoginResponse.Variables.gifting_enabled;
                bool userCtrlActive = SaveManager.GetFourthShieldActiveUserCtrl();
                // The fourth-shield flow is awaited only when no shield was added, both login
                // variables are enabled and the saved user setting is on.
                bool sendFourthShieldActive = !AddedShield && alwaysEnabled && giftingEnabled && userCtrlActive;

                if (sendFourthShieldActive)
                {
                    // The flag is only cleared here, so a finish event received earlier lets this
                    // loop exit at once.
                    while (!_hasSendForthShieldFinished)
                    {
                        yield return null;
                    }

                    _hasSendForthShieldFinished = false;
                }
                else
                {
                    // When the fourth-shield flow does not run, the shield animation is hidden
                    // here instead.
                    WheelAnimationManager.Instance.HideWheelAnimation(WheelAnimationType.Shield);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        JellyServiceLocator.InputManager.ClearModal();
        SpinEndSignal.Dispatch(resultEconomy);
        OnFinishSpin.SafeInvoke(resultEconomy);
    }

    /// <summary>
    /// Index times the segment size, minus one degree. For example, index 3 of 12 gives 90 - 1 =
    /// 89.
    /// </summary>
    private float ReturnEndAngle(int index)
    {
        return index * 360f / _wheelSegments.SegmentCount - 1;
    }

    /// <summary>
    /// A null response ends the spin through PostSpinCleanup. Otherwise AddedShield compares the
    /// server's shield count with the local one before the local one is overwritten. For example,
    /// local 2 and server 3 gives true.
    /// </summary>
    public void ReceiveResult(SpinWheelResponse result)
    {
        if (result == null)
        {
            PostSpinCleanup();
            return;
        }

        AddedShield = result.PlayerState.Shields > GameManager.Instance.Shields;
        GameManager.Instance.Shields = result.PlayerState.Shields;
        _result = result;
    }

    /// <summary>
    /// PreSpin tweens drive the container, while every other phase drives the mesh through
    /// WheelRotationChange.
    /// </summary>
    private void WheelContainerRotationChange(float currentValue)
    {
        WheelMeshContainer.localEulerAngles = new Vector3(0, 0, currentValue);
    }

    private void WheelRotationChange(float currentValue)
    {
        WheelMesh.localEulerAngles = new Vector3(0, 0, currentValue);
    }

    /// <summary>
    /// Uses the latest client economy rather than _currentEconomy. For example, 60000 gives 25
    /// coins, 7000 gives 15 and 4999 gives 10. Non-cash segments give 0.
    /// </summary>
    private int ReturnAmountOfCoinsToEmit()
    {
        WheelSegmentEconomy economy = CkmClient.LatestWheelEconomy.GetEconomyForSlot(_result.SlotId);

        if (economy.EconomyType != WheelEconomyType.Cash)
        {
            return 0;
        }

        if (economy.Parameter1 >= 100000)
        {
            return 100;
        }
        if (economy.Parameter1 >= 50000)
        {
            return 25;
        }
        if (economy.Parameter1 >= 25000)
        {
            return 20;
        }
        if (economy.Parameter1 >= 10000)
        {
            return 15;
        }
        if (economy.Parameter1 >= 5000)
        {
            return 15;
        }
        return 10;
    }

    /// <summary>
    /// 100000 or more plays the large sound, and more than 10000 plays the medium one. Exactly
    /// 10000 therefore plays the small sound.
    /// </summary>
    private void PlayRewardCashSound(int countAmount)
    {
        if (countAmount >= 100000)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinCashLarge);
        }
        else if (countAmount > 10000)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinCashMedium);
        }
        else
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinCashSmall);
        }
    }

    /// <summary>
    /// Requires _result to be set, since the slot comes from the last received response.
    /// </summary>
    private WheelSegmentEconomy GetLastResultSegmentEconomy()
    {
        WheelSegmentEconomy resultSegment = CkmClient.LatestWheelEconomy.GetEconomyForSlot(_result.SlotId);
        return resultSegment;
    }

    private void TraceLogTheSpinResults(WheelSegmentEconomy resultEconomy)
    {
        JellyServiceLocator.TraceLogManager.WriteEntry(
            $"Spin Type: {getSpintType()},   " +
            $"Result: {resultEconomy.EconomyType + "-" + resultEconomy.Parameter1},   " +
            $"Spins: {CkmClient.LatestPlayerImage.Spins},   " +
            $"Updated Cash: {CkmClient.LatestPlayerImage.Cash},   " +
            $"Shields {CkmClient.LatestPlayerImage.Shields}");
    }

    /// <summary>
    /// Auto-spin with the fast flag gives Fast, and auto-spin without it gives Auto. Any spin
    /// outside auto-spin gives Regular, even a fast one.
    /// </summary>
    private string getSpintType()
    {
        var isAutoSpinRun = JellyServiceLocator.AutoSpinController.IsAutoSpinRunning;
        string SpinType;

        if (isAutoSpinRun)
        {
            SpinType = _isFastSpin ? SPIN_TYPE_FAST : SPIN_TYPE_AUTO;
        }
        else
        {
            SpinType = SPIN_TYPE_REGULAR;
        }

        return SpinType;
    }

    public void ShowWheel()
    {
        // The container is activated first so the hide clip can play on it when the wheel is
        // shown.
        _wheelContainerAnimation.gameObject.SetActive(true);
        SetWheelVisibility(true);
    }

    public void HideWheel()
    {
        SetWheelVisibility(false);
    }

    public void ShowButton()
    {
        WheelButton.gameObject.SetActive(true);
        SetButtonVisibility(true);
    }

    public void HideButton()
    {
        SetButtonVisibility(false);
    }

    /// <summary>
    /// When the state is unchanged it returns at once without invoking callback. The spin bar is
    /// refreshed before the hide clip plays forwards or backwards.
    /// </summary>
    public void SetWheelVisibility(bool isVisible, Action callback = null)
    {
        if (_isWheelVisible == isVisible)
        {
            return;
        }

        _isWheelVisible = isVisible;
        SpinBar.UpdateSpinsBarVisual(GameManager.Instance.Spins);
        StartCoroutine(AnimationUtil.Play(_wheelAnimations, WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME, isVisible, 1f, callback));
    }

    /// <summary>
    /// The button's enabled state follows its visibility before the hide clip plays.
    /// </summary>
    public void SetButtonVisibility(bool isVisible, Action callback = null)
    {
        if (_isButtonVisible == isVisible)
        {
            return;
        }

        _isButtonVisible = isVisible;
        WheelButton.Enable(isVisible);
        StartCoroutine(AnimationUtil.Play(_wheelAnimations, WHEEL_ANIMATION_BUTTON_HIDE_NAME, isVisible, 1f, callback));
    }

    public void SetWheelAndButtonVisibility(bool isVisible)
    {
        SetWheelVisibility(isVisible);
        SetButtonVisibility(isVisible);
    }

    /// <summary>
    /// Jumps to the hide clip's last frame by setting time to its length with speed 0 and playing
    /// it, then restores speed 1 for later plays. The base is deactivated and callback is invoked
    /// synchronously.
    /// </summary>
    public void HideWheelForTutorial(Action callback = null)
    {
        _isWheelVisible = false;
        _wheelAnimations[WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME].time = _wheelAnimations[WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME].length;
        _wheelAnimations[WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME].speed = 0;
        _wheelAnimations.Play(WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME);
        _wheelAnimations[WHEEL_ANIMATION_ONLY_WHEEL_HIDE_NAME].speed = 1;
        WheelBase.SetActive(false);
        if (callback != null) callback();
    }

    private void SubscribeToSendForthShieldFinishedEvent()
    {
        // Removing the handler before adding it keeps repeated calls from registering it twice.
        MideRel.JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished -= SendForthShieldFlowFinished;
        MideRel.JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished += SendForthShieldFlowFinished;
    }

    /// <summary>
    /// Only records that the flow finished. wasShieldSent is not read.
    /// </summary>
    private void SendForthShieldFlowFinished(bool wasShieldSent)
    {
        _hasSendForthShieldFinished = true;
    }

    /// <summary>
    /// The island-level, localisation and fourth-shield handlers are removed here.
    /// </summary>
    protected override void OnDestroy()
    {
        CkmClient.OnPlayerIslandLevelChanged -= OnPlayerIslandLevelChangedCallback;
        LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;

        UnsubscribeToSendForthShieldFinishedEvent();
    }

    private void UnsubscribeToSendForthShieldFinishedEvent()
    {
        MideRel.JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished -= SendForthShieldFlowFinished;

    }

    /// <summary>
    /// Resolved from the service locator on every access.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }
}
