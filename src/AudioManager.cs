/*
 * Keeps effect and music volumes, loaded lazily from PlayerPrefs with the serialized defaults as
 * fallback, and logs requested effects instead of sounding them. Saved values change only through
 * SetAudioVolume and SetMusicVolume, both clamped to [0, 1]. Smoothing and muting change only the
 * in-memory values. TurnOffMusic and RestorePreviousMusicVolume pair up through a remembered
 * volume.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's sound: effect and music volumes (kept in PlayerPrefs) and the effects asked for.
/// Nothing is audible here; each effect played is logged and remembered as the last one.
/// </summary>
public class AudioManager : JellySingleton<AudioManager, AudioManager>
{
    public enum SoundFXType
    {
        ArriveToIsland,
        AttackBoom,
        AttackCannonRotate,
        AttackCannonShoot,
        AttackCannonWhistle,
        AttackReturn,
        AttackShieldCrack,
        AttackSparkLoop,
        AttackSparksBlowOut,
        AttackSparksStart,
        AvatarListed,
        BottleJump,
        CantClaimShieldGift,
        CashGiftClaimed,
        Confetti,
        DailyBigWin,
        DailyCashFlow,
        DailyCoinGiftClaimed,
        DailyCoinsDrop,
        DailyLeverPull,
        DailyLeverRelease,
        DailyReelSpin,
        DailyReelStop,
        DailySlotInsertCoin,
        DailySmallWin,
        FlyToOtherIsland,
        FoundTalviVo,
        MapDrop1,
        MapDrop2,
        NotEnoughCash,
        PaytableZoom,
        PowerUpStoreOpen,
        PremiumPurchaseCash,
        PremiumPurchaseSpins,
        ShieldGainSuccess,
        ShieldGiftClaimed,
        ShipSail,
        ShopBuild,
        ShopItemBuiltStar,
        SlotCoinsDrop,
        SpinBarFill,
        SpinsGiftClaimed,
        StarBounce,
        StarGain,
        StealBadgeEffect,
        StealCashBounce,
        StealCashExplode,
        StealIslandZoom,
        StealNumberPop,
        StealReturnToWheel,
        StealRevealNormal,
        StealRevealTalviVo,
        TalviVoBarChange,
        TopMenuChange,
        TopMenuHide,
        TopMenuShow,
        Transition,
        TreasureChestCashCount,
        TreasureChestExplosion,
        TreasureChestReadyShake,
        TreasureChestZoom,
        TreasureHit,
        TreasureJump,
        UIClick,
        WheelButtonPress,
        WheelButtonPressFail,
        WheelButtonRelease,
        WheelSpinLoop,
        WheelWinAttack,
        WheelWinCashLarge,
        WheelWinCashMedium,
        WheelWinCashSmall,
        WheelWinShield,
        WheelWinSpins,
        WheelWinSteal
    }

    private const string AUDIO_VOLUME_KEY = "AudioVolume";
    private const string MUSIC_VOLUME_KEY = "MusicVolume";

    /// <summary>
    /// Length reported for every effect, as there are no clips to measure.
    /// </summary>
    private const float NOMINAL_FX_LENGTH = 1f;

    [SerializeField]
    private float _defaultAudioVolume = 1f;

    [SerializeField]
    private float _defaultMusicVolume = 1f;

    /// <summary>
    /// -1 means no volume is remembered; any value of 0 or more is the music volume from before
    /// TurnOffMusic.
    /// </summary>
    private float _previousMusicVolume = -1f;
    /// <summary>
    /// The running smoothing coroutine, kept so a new request can stop it first.
    /// </summary>
    private Coroutine _smoothVolumes;

    public float DefaultAudioVolume
    {
        get { return _defaultAudioVolume; }
    }

    public float DefaultMusicVolume
    {
        get { return _defaultMusicVolume; }
    }

    private bool _isLoaded;
    private float _audioVolume;
    private float _musicVolume;

    /// <summary>
    /// Read before Awake (the gameplay context binds Instance early), the saved values load then.
    /// </summary>
    public float AudioVolume
    {
        get { LoadVolumes(); return _audioVolume; }
        // Loads before assigning; otherwise a later first read would load the saved value over the
        // one just set.
        private set { LoadVolumes(); _audioVolume = value; }
    }

    public float MusicVolume
    {
        get { LoadVolumes(); return _musicVolume; }
        private set { LoadVolumes(); _musicVolume = value; }
    }

    public override void Init()
    {
        LoadVolumes();
    }

    private void LoadVolumes()
    {
        if (_isLoaded)
        {
            return;
        }
        // The flag is set before reading, so the prefs are read once however often the properties
        // are used.
        _isLoaded = true;
        // With no saved key, the serialized default is used, e.g. 1.
        _audioVolume = PlayerPrefs.GetFloat(AUDIO_VOLUME_KEY, _defaultAudioVolume);
        _musicVolume = PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, _defaultMusicVolume);
    }

    /// <summary>
    /// A pitch of 0 or less means the normal pitch.
    /// </summary>
    public void PlayFX(SoundFXType type, bool loop = false, float pitch = 1f, float volume = 1f)
    {
        // At zero effect volume nothing is logged at all.
        if (AudioVolume <= 0f)
        {
            return;
        }
        // The logged volume is the product: a request of 0.5 at effect volume 0.8 logs 0.4.
        Debug.Log(string.Format("[Audio] FX {0}{1} (pitch {2}, volume {3})", type, loop ? " loop" : string.Empty,
            pitch > 0f ? pitch : 1f, volume * AudioVolume));
    }

    public void StopFXLoop()
    {
    }

    public float GetFXLength(SoundFXType type)
    {
        // Every type reports the same length.
        return NOMINAL_FX_LENGTH;
    }

    public void SetAudioVolume(float volume)
    {
        // Clamped before saving: 1.3 becomes 1 and -0.2 becomes 0.
        AudioVolume = Mathf.Clamp01(volume);
        PlayerPrefs.SetFloat(AUDIO_VOLUME_KEY, AudioVolume);
    }

    public void SetMusicVolume(float volume)
    {
        MusicVolume = Mathf.Clamp01(volume);
        PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, MusicVolume);
    }

    /// <summary>
    /// Moves both volumes to the targets over the given seconds (not saved: a temporary duck).
    /// </summary>
    public void SetVolumesSmooth(float audioVolume, float musicVolume, float duration)
    {
        if (_smoothVolumes != null)
        {
            // Stops the previous run so two coroutines don't write the volumes in turn.
            StopCoroutine(_smoothVolumes);
        }
        _smoothVolumes = StartCoroutine(SmoothVolumes(audioVolume, musicVolume, duration));
    }

    /// <summary>
    /// Silences the music (for a video) until RestorePreviousMusicVolume.
    /// </summary>
    public void TurnOffMusic()
    {
        // Only the first call remembers the volume, so a second call cannot overwrite it with 0.
        if (_previousMusicVolume < 0f)
        {
            _previousMusicVolume = MusicVolume;
        }
        MusicVolume = 0f;
    }

    public void RestorePreviousMusicVolume()
    {
        if (_previousMusicVolume >= 0f)
        {
            MusicVolume = _previousMusicVolume;
            // Clears the memory so a second restore does nothing.
            _previousMusicVolume = -1f;
        }
    }

    private IEnumerator SmoothVolumes(float audioVolume, float musicVolume, float duration)
    {
        // Starts from the current values, so a run that interrupts another continues from where it
        // stopped.
        float startAudio = AudioVolume;
        float startMusic = MusicVolume;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // With duration 2 and 0.5 seconds elapsed, t is 0.25, so audio fading from 1 to 0 is
            // 0.75. A duration of 0 or less skips the loop entirely.
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            AudioVolume = Mathf.Lerp(startAudio, audioVolume, t);
            MusicVolume = Mathf.Lerp(startMusic, musicVolume, t);
            yield return null;
        }
        // Lands exactly on the targets after the loop.
        AudioVolume = audioVolume;
        MusicVolume = musicVolume;
        _smoothVolumes = null;
    }
}
