/*
 * Runs the daily treasure chest. The free slot spin count, from login or from
 * UpdateTreasureChestState, decides readiness, which turns on god rays and a shaking loop.
 * Touching a ready chest zooms the camera in and makes the lock modal. The lock's OnBrokeLock
 * event then asks the server to open the chest. The reply either plays the opening, pays out and
 * zooms out, or takes the same zoom-out without paying. CurrentState tracks this cycle and the
 * Android close key reads it. Chest clips run through PlayAnimation, where one flag keeps clips
 * from cutting each other off unless forced.
 */
using System.Collections;
using Assets.Scripts.Managers;
using MideRel;
using PirateKings.Input;
using PirateKingsConfigurationEditor;
using UnityEngine;
using Web_Service.ServerObjects.DataObjects;

public class TreasureChest : JellySingleton<TreasureChest, TreasureChest>, ITouchable
{
    /// <summary>
    /// None plays nothing. Forced, it stops the current clip and the shake loop and clears the
    /// animation lock, which OnTouch, OpenLid and the failure path use as a reset.
    /// </summary>
    public enum AnimationType
    {
        None,
        PressLocked,
        OpenChest,
        ShakeChest1,
        ShakeChest2,
        MoveLock
    }

    /// <summary>
    /// OnTouch sets ZoomingIn and FinishedZoomingIn sets BreakingLock. TryOpeningLid or
    /// GotCloseEvent set ZoomingOut, and OnZoomedOut or ZoomedOutAfterFail return to NoInteraction.
    /// </summary>
    public enum ChestState
    {
        NoInteraction,
        ZoomingIn,
        BreakingLock,
        ZoomingOut
    }

    /// <summary>
    /// These must match clip names on the Animation component, because PlayAnimation and ShakeChest
    /// read clip lengths through the name indexer and a missing name fails there.
    /// </summary>
    private const string PRESS_LOCKED = "Press Locked";
    private const string OPEN_CHEST = "Chest Open";
    private const string SHAKE_CHEST1 = "Shake 1";
    private const string SHAKE_CHEST2 = "Shake 2";
    private const string LOCK_MOVE_ANIMATION = "Press";

    /// <summary>
    /// Shown while the lock is intact; DestroyLock hides it and the failure path shows it again.
    /// </summary>
    [SerializeField]
    private GameObject _lockTextObj;

    public Lock Lock;
    public GameObject GodRayParticles;
    /// <summary>
    /// After each shake clip, ShakeChest waits a random time in seconds between these two values.
    /// </summary>
    public float MinShakeInterval = 1.5f;
    public float MaxShakeInterval = 3.5f;
    public ParticleSystem OpenExplosion;
    public ParticleSystem CoinFlowParticles;
    public ParticleSystem CoinExplosion;
    public TreasureChestInnerCoins InnerCoins;
    public StealText WonAmount;
    public float ShakeIntensity;
    public float ShakeDecay;

    private AnimationType _animationType;

    /// <summary>
    /// Set once the lid has opened so that OnTouch ignores further touches; Init clears it.
    /// </summary>
    private bool _isOpened;
    private bool _isCheating;
    /// <summary>
    /// True while a PlayAnimation call holds the chest's Animation; non-forced calls made meanwhile
    /// return without playing.
    /// </summary>
    private bool _lockedAnimation;
    public bool IsZoomedIn { get; private set; }
    public bool IsReady { get; private set; }
    public ChestState CurrentState { get; private set; }

    private MoveTween _wonAmountMoveTween;
    private ScaleTween _wonAmountScaleTween;
    private int _wonAmount;

    private InputLockObject _inputLock;

    public override void Init()
    {
        // Without a ready GameManager, none of the handlers below are attached and no state is
        // reset.
        if (!GameManager.Instance.IsInit)
            return;

        GameManager.Instance.LoggedIn += OnLoggedIn;

        Lock.OnBrokeLock += TryOpeningLid;
        GetComponent<Collider>().enabled = true;
        _isOpened = false;

        _wonAmountMoveTween = WonAmount.GetComponent<MoveTween>();
        _wonAmountScaleTween = WonAmount.GetComponent<ScaleTween>();

        CurrentState = ChestState.NoInteraction;
        AndroidInputManager input = JellyServiceLocator.AndroidInput;
        input.OnCloseMenu += GotCloseEvent;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AndroidInputManager input = JellyServiceLocator.AndroidInput;
        input.OnCloseMenu -= GotCloseEvent;
    }

    /// <summary>
    /// Returns true in the zooming and lock-breaking states and false otherwise. While the lock is
    /// being broken, the close key cancels by taking the same zoom-out that is used when the server
    /// fails.
    /// </summary>
    private bool GotCloseEvent()
    {
        // We dont allow close while this is happening, since gameplay is not locked
        // UI or modals can still be interacted.
        if (CurrentState == ChestState.ZoomingIn || CurrentState == ChestState.ZoomingOut)
        {
            return true;
        }

        if (CurrentState == ChestState.BreakingLock)
        {
            CurrentState = ChestState.ZoomingOut;
            StartCoroutine(ReturnFromConnectionFailure());
            return true;
        }

        return false;
    }

    /// <summary>
    /// When a shake clip is playing, this first waits one shake clip length, even when forced. A
    /// non-forced call made while another call holds the lock returns without playing.
    /// </summary>
    public IEnumerator PlayAnimation(AnimationType animationType, bool forcePlay = false)
    {
        // If an animation is going to interrupt the currently playing animation, just exit out
        if (_lockedAnimation && !forcePlay)
            yield break;

        _lockedAnimation = true;
        // Any other animation stops the shake loop first, so the loop does not start a new shake
        // over it; the loop's own shakes leave it running.
        if (animationType != AnimationType.ShakeChest1 && animationType != AnimationType.ShakeChest2)
            StopShakingChest();

        if (GetComponent<Animation>().IsPlaying(SHAKE_CHEST1) ||
            GetComponent<Animation>().IsPlaying(SHAKE_CHEST2))
        {
            yield return new WaitForSeconds(GetComponent<Animation>()[SHAKE_CHEST1].length);
        }

        GetComponent<Animation>().Stop();

        string anim;
        switch (animationType)
        {
            case AnimationType.None:
                _lockedAnimation = false;
                yield break;
            case AnimationType.PressLocked:
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TreasureJump);
                anim = PRESS_LOCKED;
                break;
            case AnimationType.OpenChest:
                anim = OPEN_CHEST;
                yield return new WaitForSeconds(GetComponent<Animation>()[OPEN_CHEST].length);
                break;
            case AnimationType.ShakeChest1:
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestReadyShake);
                anim = SHAKE_CHEST1;
                break;
            case AnimationType.ShakeChest2:
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestReadyShake);
                anim = SHAKE_CHEST2;
                break;
            case AnimationType.MoveLock:
                anim = LOCK_MOVE_ANIMATION;
                break;
            default:
                _lockedAnimation = false;
                Debug.LogError("Attempted to play unhandled treasure chest animation.");
                yield break;
                    
        }

        GetComponent<Animation>().Play(anim);
        // The lock is held for the clip's full length, so another non-forced request during that
        // time is dropped rather than queued.
        yield return new WaitForSeconds(GetComponent<Animation>()[anim].length);

        _lockedAnimation = false;
    }

    /// <summary>
    /// Used when the server call fails or is invalid and when the close key cancels. It undoes the
    /// zoom-in from OnTouch step by step and resets the lock. IsReady is left as it was, so another
    /// touch zooms in again.
    /// </summary>
    private IEnumerator ReturnFromConnectionFailure()
    {
        IsZoomedIn = false;

        StartCoroutine(PlayAnimation(AnimationType.None, true));

        // Stop shaking
        JellySingletonHolder<CameraShake, CameraShake>.Instance.Stop();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.BreakTheLock.Hide();
        _lockTextObj.SetActive(true);

        // Reset Lock
        Lock.Reset();

        // Input stays locked from here until the camera is back and the menus are shown, about 1.2
        // seconds after the zoom starts.
        _inputLock =
            JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None,
                name,
                "ReturnFromConnectionFailure"));

        // Wait a frame for the open-yes/no dialog to close
        yield return new WaitForEndOfFrame();

        // Zoom out
        StartCoroutine(JellySingletonHolder<CameraManager, CameraManager>.Instance.ZoomOnChest(true, ZoomedOutAfterFail));
        GetComponent<Collider>().enabled = true;

        // Show slots and stuff
        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.Move(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

        // Wait a moment for camera to zoom out
        yield return new WaitForSeconds(1.2f);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);

        JellyServiceLocator.InputManager.ClearModal();
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    private void ZoomedOutAfterFail()
    {
        CurrentState = ChestState.NoInteraction;
    }

    private void OnLoggedIn(LoginResponse response)
    {
        UpdateTreasureChestState(response.FreeSlotSpinsCount);
    }

    /// <summary>
    /// Readiness is a plain threshold on the server variable. With a threshold of 5, a count of 5
    /// or more sets IsReady and turns on god rays and shaking, while a count of 4 clears IsReady
    /// and turns the rays off. The lock's counter is updated from the count either way.
    /// </summary>
    public void UpdateTreasureChestState(int freeSlotSpinCount)
    {
        if (freeSlotSpinCount >= LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount)
        {
            IsReady = true;
            GodRayParticles.SetActive(true);
            StartShakingChest();
        }
        else
        {
            IsReady = false;
            GodRayParticles.SetActive(false);
        }

        Lock.SetTreasureChestDaysLeft(freeSlotSpinCount);
    }

    private void TryOpeningLid()
    {
        // Set before the request so that GotCloseEvent swallows the close key while the reply is
        // pending instead of cancelling.
        CurrentState = ChestState.ZoomingOut;
        if (_isCheating)
        {
            OnOpenChestResponse(new OpenChestResponse());
        }
        else
        {
            CKMClient client = JellyServiceLocator.CkmClient;
            JellyServiceLocator.TraceLogManager.WriteEntry("Requesting to open chest: Cash before: " + client.LatestPlayerImage.Cash, "Main");
            client.OpenChest(OnOpenChestResponse);
        }
    }

    private void OnOpenChestResponse(OpenChestResponse openChestResponse)
    {
        // Connection failures, and invalid replies outside cheat mode, both end in the unpaid
        // zoom-out, and nothing below runs for them.
        if (openChestResponse.IsConnectionFailure)
        {
            StartCoroutine(ReturnFromConnectionFailure());
            return;
        }

        if (!_isCheating && !openChestResponse.IsValid)
        {
            Debug.LogError(string.Format("An error occured: {0}", openChestResponse.ErrorCode));
            StartCoroutine(ReturnFromConnectionFailure());
            return;
        }

        IsReady = false;
        OpenGraph.PostUnlockTreasureChest(JellyServiceLocator.PirateKingsFacebook.FirstName);
        // The same amount feeds analytics, achievements and the on-screen payout shown later in
        // OnZoomedOut.
        _wonAmount = openChestResponse.WonAmount;
        AnalyticsManager.AddEarnings(_wonAmount);
        AnalyticsManager.SetChestEarningAmount(_wonAmount);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestExplosion);
        AchievementManager.OnChestOpen();
        AchievementManager.OnCashGain(openChestResponse.WonAmount);
        AnalyticsManager.LogDailyChestOpened(openChestResponse.WonAmount);
        StartCoroutine(OpenLid());
    }

    /// <summary>
    /// Runs after a successful reply. It stops any clip, plays the open clip, then reverses the
    /// zoom-in and restores the slot machine and menus, and ends with the token countdown.
    /// </summary>
    private IEnumerator OpenLid()
    {
        yield return StartCoroutine(PlayAnimation(AnimationType.None, true));

        JellySingletonHolder<GUIManager, GUIManager>.Instance.BreakTheLock.Hide();

        yield return StartCoroutine(PlayAnimation(AnimationType.OpenChest, true));

        yield return new WaitForSeconds(0.5f);

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestCashCount);
        StartCoroutine(JellySingletonHolder<CameraManager, CameraManager>.Instance.ZoomOnChest(true, OnZoomedOut));
        GetComponent<Collider>().enabled = true;
        _isOpened = true;
        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.Move(true);

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

        // The displayed cash is refreshed a second after the zoom-out starts, from the client's
        // latest player image rather than from _wonAmount.
        yield return new WaitForSeconds(1f);
        CKMClient ckmClient = JellyServiceLocator.CkmClient;
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(ckmClient.LatestPlayerImage.Cash, true);

        yield return StartCoroutine(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Show());
    }

    /// <summary>
    /// This is the success-path end of the zoom-out: it releases input and the lock modal, then
    /// shows the payout. N0 formats with group separators and no decimals, so 12500 shows as 12,500
    /// in an English culture.
    /// </summary>
    private void OnZoomedOut()
    {
        JellyServiceLocator.InputManager.ClearModal();
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        WonAmount.UpdateText(_wonAmount.ToString("N0"));
        _wonAmountMoveTween.Play();
        _wonAmountScaleTween.Play();

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);
        CurrentState = ChestState.NoInteraction;
        IsZoomedIn = false;
    }

    /// <summary>
    /// Plays the lock's break-apart, hides the lock's text, renderers and collider, and starts the
    /// coin effects. It changes neither CurrentState nor the input lock.
    /// </summary>
    public void DestroyLock()
    {
        Lock.LockParts.Play(forwards: true);
        _lockTextObj.SetActive(false);
        Lock.GetComponent<Renderer>().enabled = false;
        Lock.GetComponent<Collider>().enabled = false;
        Lock.LockCracksRenderer.enabled = false;
        OpenExplosion.Emit(50);

        GodRayParticles.SetActive(false);

        InnerCoins.GlowEffect.SetActive(true);
        // Both coroutines start together. The explosion runs from 0 to 0.3 seconds, the coin flow
        // runs from 1 to 2.25 seconds, and the inner coins start hiding at 1 second.
        StartCoroutine(PlayCoinExplosion());
        StartCoroutine(PlayCoinCollectAnimation());
    }

    private IEnumerator PlayCoinExplosion()
    {
        CoinExplosion.Play();
        yield return new WaitForSeconds(0.3f);
        CoinExplosion.Stop();
    }

    private IEnumerator PlayCoinCollectAnimation()
    {
        yield return new WaitForSeconds(1f);
        CoinFlowParticles.Play();
        InnerCoins.Hide();
        yield return new WaitForSeconds(1.25f);
        CoinFlowParticles.Stop();
    }

    /// <summary>
    /// A forced None first stops any clip and the shake loop. A ready chest zooms in with the lock
    /// set as modal and the chest collider off; otherwise the press clip plays and the locked popup
    /// opens.
    /// </summary>
    public void OnTouch()
    {
        if (_isOpened)
            return;

        StartCoroutine(PlayAnimation(AnimationType.None, true));
        if (IsReady)
        {
            CurrentState = ChestState.ZoomingIn;

            IsZoomedIn = true;
            JellyServiceLocator.InputManager.SetModal(Lock.gameObject);
            StartCoroutine(JellySingletonHolder<CameraManager, CameraManager>.Instance.ZoomOnChest(false, FinishedZoomingIn));
            JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Hide();
            GetComponent<Collider>().enabled = false;
            JellySingletonHolder<SlotMachine, SlotMachine>.Instance.Move(false);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideBuyTokensButton();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu(true);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu(true);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
        }
        else
        {
            AnalyticsManager.LogDailyLockedChestClicked(Lock.DaysLeft);
            // This call is not forced. StartCoroutine runs the forced None above up to its first
            // yield at once, so with no shake clip playing the lock is already cleared and this
            // press plays.
            StartCoroutine(PlayAnimation(AnimationType.PressLocked));
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTreasureChestPopup();
        }
    }

    private void FinishedZoomingIn()
    {
        CurrentState = ChestState.BreakingLock;
    }

    public void OnRelease()
    {
    }

    public void StartShakingChest()
    {
        if (IsReady && gameObject.activeInHierarchy)
        {
            // Started by name so StopShakingChest can stop it by name; both are skipped on an
            // inactive object, where Unity cannot run coroutines. A loop already running is
            // stopped first, so repeated calls never run two.
            StopShakingChest();
            StartCoroutine("ShakeChest");
        }
    }

    public void StopShakingChest()
    {
        if (gameObject.activeInHierarchy)
        {
            StopCoroutine("ShakeChest");
        }
    }

    /// <summary>
    /// Alternates the two shake clips until it is stopped by name. Each wait covers the clip length
    /// plus a random pause: with a 1 second clip and the defaults of 1.5 to 3.5, the next shake
    /// starts 2.5 to 4.5 seconds later. A shake request dropped because another clip holds the lock
    /// still counts as a turn.
    /// </summary>
    private IEnumerator ShakeChest()
    {
        bool shakeChest1 = true;

        while (true)
        {
            string anim;
            if (shakeChest1)
            {
                anim = SHAKE_CHEST1;
                StartCoroutine(PlayAnimation(AnimationType.ShakeChest1));
                shakeChest1 = false;
            }
            else
            {
                anim = SHAKE_CHEST2;
                StartCoroutine(PlayAnimation(AnimationType.ShakeChest2));
                shakeChest1 = true;
            }

            yield return new WaitForSeconds(GetComponent<Animation>()[anim].length + Random.Range(MinShakeInterval, MaxShakeInterval));
        }
    }

    /// <summary>
    /// Works only in a development configuration. It sets _isCheating, then passes exactly the
    /// threshold as the spin count so that the chest becomes ready.
    /// </summary>
    private void CheatUnlock()
    {
        bool isDevelopment = PirateKingsClientMasterConfiguration.Instance.IsDevelopment;
        if (!isDevelopment)
        {
            return;
        }

        _isCheating = true;
        UpdateTreasureChestState(LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount);
    }

    /// <summary>
    /// Shakes the camera through CameraShake, the same shaker that the failure path stops.
    /// </summary>
    public void OnLidOpen()
    {
        JellySingletonHolder<CameraShake, CameraShake>.Instance.Shake(0.3f, 0.02f);
    }
}
