/*
 * Raises a cannon into view and lowers it away with a position tween, layering legacy Animation
 * clips and spark, bang and sound effects on top. ShowCannon tweens up by ShowAddition and reports
 * the end of that tween through OnShowComplete. HideCannon tweens down by three times that offset,
 * then hides the renderers, fires CannonCompletelyHidden, snaps back to the start position and
 * deactivates shortly after. Init must have cached the renderers, and Start the MoveTween, before
 * ShowCannon or HideCannon run.
 */
using System.Collections;
using UnityEngine;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.UGUi;
using TMPro;


[RequireComponent(typeof (MoveTween))]
public class CannonAnimations : JellySingleton<CannonAnimations, CannonAnimations>
{
    public GameObject CannonBall;
    public Transform CannonShootPosition;

    public System.Action OnShowComplete;

    public event System.Action CannonBeginsHiding;
    public event System.Action CannonCompletelyHidden;

    public GameObject CannonBang;
    public ParticleSystem CannonSpark;

    private const string SHOW_ANIMATION = "Cannon Rise";
    private const string BALL_ANIMATION = "Ball Movement";
    private const string FIRE_ANIMATION = "Fire";

    public Vector3 ShowAddition = new Vector3(0, 1.5f, 0);
    public float ShowTime = 1;

    public float CannonBallFlyTime = 1.5f;
    public float CannonBallCurveHeight = 20;

    private MoveTween _moveTween;
    private Vector3 _startPos;

    private Renderer[] _renderers;

    public override void Init()
    {
        // Recorded once so each hide can return the cannon to this spot, and the next ShowCannon
        // then rises from here.
        _startPos = transform.localPosition;
        _renderers = GetComponentsInChildren<Renderer>();
    }

    void Start()
    {
        _moveTween = GetComponent<MoveTween>();
        gameObject.SetActive(false);
    }

    public IEnumerator ShowCannon()
    {
        gameObject.SetActive(true);
        foreach (var cannonRenderer in _renderers) { cannonRenderer.enabled = true; }
        
        _moveTween.OnTweenComplete = OnShowTweenComplete;
        // Rises from the current position, e.g. by the default (0, 1.5, 0) over 1 second;
        // OnShowTweenComplete runs when the tween ends.
        _moveTween.Play(transform.localPosition + ShowAddition, ShowTime, Easing.EaseType.easeOutCubic);

        // The rise clip starts 0.15 s after the tween begins, stopping any clip already playing.
        yield return new WaitForSeconds(0.15f);
        GetComponent<Animation>().Stop();
        GetComponent<Animation>().Play(SHOW_ANIMATION);
    }

    public IEnumerator ShowCannonSpark()
    {
        CannonSpark.Play(true);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackSparksStart);

        // The loop effect starts only after the full length of the start sound has elapsed.
        yield return new WaitForSeconds(AudioManager.Instance.GetFXLength(AudioManager.SoundFXType.AttackSparksStart));
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackSparkLoop, true);
    }

    public void HideCannonSpark()
    {
        CannonSpark.Stop(true);
    }

    public void ShowCannonBang()
    {
        CannonBang.SetActive(true);
    }   

    public void PlayCannonLoad()
    {
        GetComponent<Animation>().Stop();
        GetComponent<Animation>().Play(BALL_ANIMATION);
    }   

    public void ResetCannonBall()
    {
        // Removed immediately so no iTween keeps moving the ball once it is placed back at its
        // origin.
        DestroyImmediate(CannonBall.GetComponent<iTween>());
        CannonBall.transform.localPosition = Vector3.zero;
        CannonBall.SetActive(false);
    }

    public void HideCannon()
    {
        CannonBeginsHiding.SafeInvoke();
        _moveTween.OnTweenComplete = OnHideTweenComplete;
        // Lowers by three times the show offset, e.g. 4.5 units with the default, so the cannon
        // drops below where it started.
        _moveTween.Play(transform.localPosition - ShowAddition*3, ShowTime, Easing.EaseType.easeOutCubic);
    }

    void OnHideTweenComplete()
    {
        foreach (var cannonRenderer in _renderers) { cannonRenderer.enabled = false; }

        CannonCompletelyHidden.SafeInvoke();

        transform.localPosition = _startPos;
        // Deactivation waits one fixed timestep. The method is found by its string name, so
        // renaming Disable breaks this call without a compile error.
        Invoke("Disable", Time.fixedDeltaTime);
    }

    private void Disable()
    {
        CannonBang.SetActive(false);
        gameObject.SetActive(false);
    }

    void OnShowTweenComplete()
    {
        if (OnShowComplete != null)
        {
            OnShowComplete();    
        }
    }
}
