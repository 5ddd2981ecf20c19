/*
 * A singleton bar showing the TalviVo's name, cash and avatar from the latest player image. On a
 * player state change at the wheel, if the name or cash differs from what is shown, the bar slides
 * away by HiddenPosition, swaps its content, slides back and plays change particles. The MoveTween
 * completion callback chains these steps. ShowParticles and HideParticles run the steal effect,
 * moving the avatar out and back. Setup happens in Start only once GameManager is initialised.
 */
using System.Collections;
using MideRel;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class TalviVoBar : JellySingleton<TalviVoBar, TalviVoBar>
{
    public exSpriteFont Name;
    public exSpriteFont Cash;
    public PlayerAvatar Avatar;
    public Vector3 HiddenPosition;
    private Vector3 _initialPosition;
    private MoveTween _moveTween;
    /// <summary>
    /// The currently shown TalviVo and cash; ChangeTalviVo compares against them to skip unchanged
    /// states.
    /// </summary>
    private SimplePlayer _currentCK;
    private int _currentCash;
    public VectorTweenData ShowTalviVoTweenData;
    public VectorTweenData HideTalviVoTweenData;

    public Vector3 AvatarTargetPosition = new Vector3(2.35f, 10.5f, 0.7f);
        private MoveTween _avatarMoveTween;
    private Vector3 _initialAvatarPosition;
    public ParticleSystem TalviVoChangeParticles;
    public ParticleSystem StealParticles;
    /// <summary>
    /// True from the start of the hide tween until the show tween completes; changes arriving in
    /// between are dropped.
    /// </summary>
    private bool _isAnimating = false;

    void Start()
    {
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        // The show target is the resting position captured here, so the bar always returns to the
        // same spot.
        _initialPosition = ShowTalviVoTweenData.Target = transform.localPosition;
        ShowTalviVoTweenData.EaseType = HideTalviVoTweenData.EaseType = Easing.EaseType.EaseInOutQuad;
        ShowTalviVoTweenData.Time = HideTalviVoTweenData.Time = 0.35f;
        _moveTween = GetComponent<MoveTween>();
        _avatarMoveTween = Avatar.GetComponent<MoveTween>();
        _initialAvatarPosition = Avatar.transform.localPosition;
        StealParticles.gameObject.SetActive(false);

        SetPlayer(CkmClient.LatestPlayerImage);
        CkmClient.OnPlayerStateChanged += OnPlayerStateChanged;
    }

    protected override void OnDestroy()
    {
        CkmClient.OnPlayerStateChanged -= OnPlayerStateChanged;
        base.OnDestroy();
    }

    private void OnPlayerStateChanged(Player player)
    {
        ChangeTalviVo();
    }

    public void ChangeTalviVo(bool testAnimation = false)
    {
        // A change is skipped when the bar is inactive, already animating, off the wheel or
        // unchanged; testAnimation set to true continues past these checks.
        if (!gameObject || !this || !gameObject.activeSelf || _isAnimating || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit ||
            CkmClient.LatestPlayerImage == null || CkmClient.LatestPlayerImage.TalviVo == null || _moveTween == null ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel ||
            ((_currentCK != null && _currentCK.Name == CkmClient.LatestPlayerImage.TalviVo.Name) && (_currentCash == CkmClient.LatestPlayerImage.TalviVoCash)))
        {
            if (!testAnimation)
            {
                return;
            }
        }

        Player player = CkmClient.LatestPlayerImage;
        _currentCK = player.TalviVo;
        _currentCash = player.TalviVoCash;
        _isAnimating = true;

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TalviVoBarChange, false, 0, 1);

        // This adds the handler; OnHidTalviVo then replaces the delegate with assignment. That
        // keeps the handler from stacking across changes.
        _moveTween.OnTweenComplete += OnHidTalviVo;
        // The hidden target is offset from the current position, so with HiddenPosition (0, 5, 0)
        // the bar moves 5 units up.
        HideTalviVoTweenData.Target = transform.localPosition + HiddenPosition;
        _moveTween.Play(HideTalviVoTweenData);
    }

    private void OnHidTalviVo()
    {
        SetPlayer(CkmClient.LatestPlayerImage);
        // Plain assignment replaces the hide handler, so the show tween's completion calls only
        // OnChangedTalviVo.
        _moveTween.OnTweenComplete = OnChangedTalviVo;
        _moveTween.Play(ShowTalviVoTweenData);
    }

    private void OnChangedTalviVo()
    {
        _isAnimating = false;
        // The callback is cleared, so later tweens on this component trigger nothing.
        _moveTween.OnTweenComplete = null;
        TalviVoChangeParticles.Play();
    }

    private void SetPlayer(Player player)
    {
        if (gameObject == null)
        {
            return;
        }

        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        if (player.TalviVo != null)
        {
            // A missing name is shown as "???".
            string talviVoName = player.TalviVo.Name == null ? "???" : player.TalviVo.Name;
            _currentCK = player.TalviVo;
            _currentCash = player.TalviVoCash;
            Name.text = talviVoName;
            // N0 adds group separators and no decimals, so 1234567 shows as 1,234,567 in an
            // English culture.
            Cash.text = player.TalviVoCash.ToString("N0");
            Name.Commit();
            Cash.Commit();
            Avatar.SetProfile(player.TalviVo, true, true, true);
        }
    }

    public IEnumerator ShowParticles(float delay)
    {
        // A running or paused effect is stopped first. Setting a count of 0 then leaves no live
        // particles before the replay.
        if (StealParticles.isPlaying || StealParticles.isPaused)
        {
            StealParticles.Stop(true);
        }
		
		StealParticles.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles, 0);
        // The avatar moves to AvatarTargetPosition over 0.1 s; HideParticles snaps it back to its
        // initial position.
        _avatarMoveTween.Play(AvatarTargetPosition, 0.1f, Easing.EaseType.EaseInQuad, 0f, true);
        StealParticles.gameObject.SetActive(true);
        // The sound and particles wait for the given delay, while the avatar move starts at once.
        yield return new WaitForSeconds(delay);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealBadgeEffect, false, 0, 1);
        StealParticles.Play(true);
    }

    public void HideParticles()
    {
        StealParticles.Stop(true);
        StealParticles.gameObject.SetActive(false);
        Avatar.transform.localPosition = _initialAvatarPosition;
    }

    /// <summary>
    /// Nothing happens here; all setup is in Start.
    /// </summary>
    public override void Init()
    {
    }

    private CKMClient CkmClient
    {
        get
        {
            return JellyServiceLocator.CkmClient;
        }
    }
}
