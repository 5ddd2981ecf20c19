/*
 * Flies a star from a start to an end position along an AnimationCurve driven by a ValueToTween,
 * then hides it and credits the star to the GUI and the tutorial. GUI stars also scale up from
 * zero and play a sound after GUIDelay, and their flight is delayed by the same time.
 */
using UnityEngine;

public class FlyingStar : MonoBehaviour
{
    /// <summary>
    ///     the speed for tween
    /// </summary>
    public AnimationCurve TweenEffect;

    public float TweenTime = 1f;

    public float GUIDelay = 0.7f;

    public Easing.EaseType GUIScaleEase = Easing.EaseType.linear;

    private float _distance;

    private Vector3 _finalPos;

    private bool _isPlayingAnimation;

    private Vector3 _startPos;

    private ValueToTween _valueTween;
    private ScaleTween _scaleTween;
    private Vector3 _originalScale;

    private void Awake()
    {
        _originalScale = transform.localScale;
        _scaleTween = gameObject.AddComponent<ScaleTween>();
        _valueTween = GetComponent<ValueToTween>();
        // Plain assignment replaces any handlers already set on these callbacks.
        _valueTween.OnValueChanged = UpdatePos;
        _valueTween.OnTweenComplete = StarReachedEnd;
    }

    public void StarReachedEnd()
    {
        _isPlayingAnimation = false;

        gameObject.SetActive(false);

        JellySingletonHolder<GUIManager, GUIManager>.Instance.StarWonPS.Play();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateStars();

        TutorialManager.Instance.OnStarCollected();
    }

    /// <summary>
    /// The curve maps tween progress to a fraction of the distance, so with a distance of 10 and a
    /// curve value of 0.5 the star sits 5 units along the line. MoveTowards never passes the end
    /// point.
    /// </summary>
    private void UpdatePos(float currentValue)
    {
        float pos = TweenEffect.Evaluate(currentValue);
        transform.position = Vector3.MoveTowards(_startPos, _finalPos, pos * _distance);
    }

    public void Play(Vector3 starStartPos, Vector3 finalPos, bool isGuiStar = false)
    {
        Play(starStartPos, finalPos, TweenTime, isGuiStar);
    }

    public void Play(Vector3 starStartPos, Vector3 finalPos, float tweenTime, bool isGuiStar = false)
    {
        if (!isGuiStar)
        {
            // A world star is credited at once, without flying, unless the island view is showing
            // and the island shop panel is closed.
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState !=
                TransitionManager.TransitionState.MyIslandView ||
                JellySingletonHolder<IslandShop, IslandShop>.Instance.DraggbleUI.IsOpen)
            {
                StarReachedEnd();

                return;
            }
        }

        // A star still in flight is credited before the new flight reuses this object.
        if (_isPlayingAnimation)
        {
            StarReachedEnd();
        }

        _finalPos = finalPos;

        _isPlayingAnimation = true;
        gameObject.SetActive(true);

        if (!isGuiStar)
        {
            // World stars fly at the end point's depth.
            starStartPos.z = _finalPos.z;
        }
        else
        {
            Vector3 originalScale = _originalScale;
            transform.localScale = Vector3.zero;
            _scaleTween.Play(originalScale, GUIDelay, GUIScaleEase);

            Invoke("PlayStarGainedSound", GUIDelay);
        }

        transform.position = _startPos = starStartPos;

        _distance = Vector3.Magnitude(_startPos - _finalPos);
        // GUI stars start moving only after GUIDelay, when their scale-in ends.
        _valueTween.Play(0f, 1f, tweenTime, Easing.EaseType.easeInOutCirc, isGuiStar ? GUIDelay : 0f);
    }

    private void PlayStarGainedSound()
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StarGain);
    }
}
