/*
 * Holds the coins inside the chest. Awake records their start position, and Hide moves and scales
 * them toward FinalDist and FinalScale. Both tweens use one shared time, ease and delay, so they
 * end together.
 */
using MideRel;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
[RequireComponent(typeof(ScaleTween))]
public class TreasureChestInnerCoins : MonoBehaviour
{
    private Vector3 _defaultPos;
    public float HideTime = 0.5f;
    public float HideDelay = 0.2f; 
    public Easing.EaseType HideEase = Easing.EaseType.EaseInOutSine;

    public Vector3 FinalDist;
    public Vector3 FinalScale;

    /// <summary>
    /// TreasureChest.DestroyLock turns this on, and this class never changes it.
    /// </summary>
    public GameObject GlowEffect;

    private MoveTween _moveTween;
    private ScaleTween _scaleTween;

    private void Awake()
    {
        _defaultPos = transform.localPosition;

        _moveTween = GetComponent<MoveTween>();
        _scaleTween = GetComponent<ScaleTween>();
    }

    public void Hide()
    {
        _moveTween.Play(FinalDist, HideTime, HideEase, HideDelay);
        _scaleTween.Play(FinalScale, HideTime, HideEase, HideDelay);
    }

    void Reset()
    {
        transform.localPosition = _defaultPos;
    }
}
