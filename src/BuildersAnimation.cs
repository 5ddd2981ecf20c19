/*
 * Runs a short burst of builder clips on a tk2d sprite animator over an item. Every
 * OnePirateAnimationTime seconds it plays a random clip at a random spot and tilt. The spot lies
 * inside a box derived from the item's and the builder's sprite bounds. The new clip differs from
 * the last one when more than one clip exists. After NumberOfLoops clips the animator stops and
 * hides itself. Initialize runs only once, from Start or from Play, so Play works even before
 * Start has run.
 */
using MideRel;
using UnityEngine;

public class BuildersAnimation : MonoBehaviour
{
    public int NumberOfAnimations = 3;
    public float OnePirateAnimationTime = 0.5f;
    public int NumberOfLoops = 5;

    private tk2dSpriteAnimator _animator;
    private int _currentLoop;
    /// <summary>
    /// -1 matches no clip id, so the first pick is never rerolled.
    /// </summary>
    private int _currentPirateID = -1;
    private Vector3 builderSpriteSize;
    private ItemContainerBase _currentItem;
    private Vector3 _itemTopLeft;
    private Vector3 _itemBotRight;
    private bool _initialized;

    private static readonly Vector3 FLIPPED_VECTOR3_ONE = new Vector3(-1, 1, 1);

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        _animator = GetComponent<tk2dSpriteAnimator>();
        builderSpriteSize = _animator.Sprite.GetBounds().max;
        StopAnimation();
    }

    private void StopAnimation()
    {
        _animator.Stop();
        gameObject.SetActive(false);
    }

    public void Play(ItemContainerBase item)
    {
        Initialize();
        _currentLoop = 0;
        _currentItem = item;
        // For item bounds x −4..4 with top 6, and builder max (1, 2), top-left becomes (3, 4) and
        // bottom-right (−3, 0).
        _itemTopLeft = (Vector3.up * (_currentItem.Sprite.GetBounds().max.y - builderSpriteSize.y)) + (Vector3.left * (_currentItem.Sprite.GetBounds().min.x + builderSpriteSize.x));
        _itemBotRight = (Vector3.left * (_currentItem.Sprite.GetBounds().max.x - builderSpriteSize.x));
        gameObject.SetActive(true);
        InvokeRepeating("PlayBuildAnimation", 0.1f, OnePirateAnimationTime);
    }

    private void PlayBuildAnimation()
    {
        // The check comes before playing, so exactly NumberOfLoops clips play, and hiding comes
        // one interval after the last one.
        if (_currentLoop == NumberOfLoops)
        {
            CancelInvoke("PlayBuildAnimation");
            StopAnimation();
            return;
        }

        var rand = ReturnRandomPirateID();
        // Never repeats the previous clip while another exists; with one clip it repeats.
        while (rand == _currentPirateID && NumberOfAnimations > 1)
        {
            rand = ReturnRandomPirateID();
        }

        _currentPirateID = rand;
        _animator.Play(_animator.GetClipById(_currentPirateID));

        LocatePirateAnimation();
        _currentLoop++;
    }

    private void LocatePirateAnimation()
    {
        var randPosX = Random.Range(_itemTopLeft.x, _itemBotRight.x);
        // Y is drawn between half of top-left y and bottom-right y, which is 2 to 0 in the example
        // box.
        var randPosY = Random.Range(_itemTopLeft.y / 2f, _itemBotRight.y);
        var lookingRight = randPosX > (_itemTopLeft.x + _itemBotRight.x) / 2f;
        _animator.transform.localScale = lookingRight ? Vector3.one : FLIPPED_VECTOR3_ONE;
        _animator.transform.localPosition = new Vector3(randPosX, randPosY, 0);
        _animator.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 30) * (lookingRight ? 1 : -1));
    }

    private int ReturnRandomPirateID()
    {
        // The integer Random.Range excludes its maximum, so ids run from 0 to NumberOfAnimations −
        // 1, and the tilt above runs 0–29 degrees.
        return Random.Range(0, NumberOfAnimations);
    }
}
