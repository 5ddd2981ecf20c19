/*
 * Slides a panel between a closed and an open local position, either by a quick tap on its own box
 * collider, which toggles it, or by dragging the pointer along one axis. Awake works out both end
 * positions and the pointer distance that counts as a full slide. While a touch is held, Update
 * turns pointer motion into a progress value between 0 and 1, and on release it either toggles the
 * panel or snaps it to the nearer end. Progress reaches the transform through UpdateSlide, whether
 * it comes from the drag or from the ValueToTween that Slide starts, whose values flow back
 * through OnValueChanged. Listeners hear each step's change and whether the panel ended open or
 * closed.
 */
using System;
using System.Collections;
using MideRel.Extensions;
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
[RequireComponent(typeof(BoxCollider))]
public class DraggbleUI : MonoBehaviour, ITouchable
{
    /// <summary>
    /// Longest time in seconds between touch and release that still counts as a tap rather than a
    /// drag.
    /// </summary>
    public float MaxTapTime = 0.5f;

    public bool IsVerticalDrag;

    public Easing.EaseType EaseType = Easing.EaseType.easeInOutCirc;

    public float SlideTime = 0.5f;

    public tk2dSprite LargestSprite;

    /// <summary>
    /// Only used for vertical drags: when positive and the largest sprite would not fit in the
    /// screen height minus this value, the open position is moved down by it.
    /// </summary>
    public float MinOffset;

    private BoxCollider _bookmarkCollider;

    private float _clickStartXScreenPos;

    private float _clickTime;

    private Vector3 _closedPos;

    private bool _isClicking;

    public bool IsOpen { get; private set; }

    private float _clickStartPos;

    /// <summary>
    /// Pointer travel that maps to a full slide from 0 to 1; Update divides pointer deltas by it.
    /// </summary>
    private float _maxExpansionTarget;

    private Vector3 _openPos;
    private ValueToTween _valueToTween;

    public float CurrentSlideProgress { get; private set; }

    public float MaxExpansionTarget
    {
        get
        {
            return _maxExpansionTarget;
        }
    }

    /// <summary>
    ///     first parameter is the change in slideValue
    /// </summary>
    public event Action<float> OnUpdateSlide;

    /// <summary>
    ///     parameter being whether it's open or not
    /// </summary>
    public event Action<bool> OnSlideFinish;

    public event Action OnSlideStarted;

    /// <summary>
    /// Starts tracking a touch; Update measures tap length and drag distance against the time and
    /// the drag-axis pointer coordinate stored here. A disabled component tracks nothing.
    /// </summary>
    public void OnTouch()
    {
        if (!enabled)
        {
            return;
        }

        _clickTime = Time.time;
        _isClicking = true;
        _clickStartPos = IsVerticalDrag ? Input.mousePosition.y : Input.mousePosition.x;
    }

    public void OnRelease()
    {
    }

    protected virtual void Awake()
    {
        _bookmarkCollider = GetComponent<BoxCollider>();
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;

        if (IsVerticalDrag)
        {
            // Vertical case: sprite sizes are scaled into screen pixels, because Update compares
            // screen coordinates against the result.
            float pixelTransformation = (float) Screen.height/tk2dCamera.Instance.nativeResolutionHeight;

            float objectOffset = 0f;

            //handle overflow if the level bookmark is bigger than the app hei
            if (MinOffset > 0)
            {
                if (tk2dCamera.Instance.ScreenExtents.height - MinOffset < LargestSprite.GetBounds().size.y)
                {
                    objectOffset = -MinOffset;
                }
            }

            // The current position is the closed end, and the open end keeps x and z but moves to
            // height objectOffset, which is zero unless the overflow rule applies.
            _closedPos = transform.localPosition;
            _openPos = new Vector3(_closedPos.x, objectOffset, _closedPos.z);

            // Without an offset, twice the collider height is subtracted from the sprite height;
            // the sum is then scaled to pixels.
            _maxExpansionTarget = (LargestSprite.GetBounds().size.y +
                                   (objectOffset != 0 ? objectOffset : _bookmarkCollider.size.y * -2)) * pixelTransformation;
        }
        else
        {
            // Horizontal case: closed is shifted left by the sprite width minus the collider
            // width, and open is x 0. For a 500-wide sprite and a 60-wide collider, closed x is
            // -440 and a 440-unit pointer move is a full slide, with no pixel factor applied here.
            _closedPos = new Vector3(-(LargestSprite.GetBounds().size.x - _bookmarkCollider.size.x), transform.localPosition.y, transform.localPosition.z);
            _openPos = new Vector3(0, _closedPos.y, _closedPos.z);
            _maxExpansionTarget = LargestSprite.GetBounds().size.x - _bookmarkCollider.size.x;
        }
    }

    private void Update()
    {
        if (!_isClicking)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            //it was a single click not a drag

            //logic for the bookmark being touched
            if (Time.time - _clickTime <= MaxTapTime)
            {
                // The click sound plays on every tap. The panel toggles only when the raycast
                // under the pointer hits this panel's own collider; a tap elsewhere snaps to the
                // nearer end like a drag release.
                GameObject touchedGO = MouseHelper.GetRaycastHitGameObject(Input.mousePosition, tk2dCamera.Instance.GetComponent<Camera>(), ~0);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);
                if (touchedGO != null && touchedGO.GetComponent<Collider>() == _bookmarkCollider)
                {
                    OnSlideStarted.SafeInvoke();
                    Slide();
                }
                //Touched the draggable area.
                else
                {
                    CompleteSlide();
                }
            }
            //was a draggable event
            else
            {
                CompleteSlide();
            }

            // Clearing the flag stops Update from reading the pointer until the next OnTouch.
            _isClicking = false;

            return;
        }
        else
        {
            // During a hold, progress follows the pointer with updateState false, so IsOpen stays
            // unchanged and no finish event fires before release.
            float currentPos = IsVerticalDrag ? Input.mousePosition.y : Input.mousePosition.x;

            // Example with a full-slide distance of 440: closed, a touch at 100 dragged to 320
            // gives (320-100)/440 = 0.5; open, the progress starts at 1, so a touch at 400 dragged
            // to 180 gives (180+440-400)/440 = 0.5.
            if (IsOpen)
            {
                // report dragging while the islandsscrollview is open.
                UpdateSlide((currentPos + (_maxExpansionTarget - _clickStartPos))/_maxExpansionTarget, false);
            }
            else
            {
                // report dragging while the islandsscrollview is closed.
                UpdateSlide((currentPos - _clickStartPos)/_maxExpansionTarget, false);
            }
        }
    }

    private void CompleteSlide()
    {
        // Progress of 0.4 or more opens on release, and anything below closes, so 0.4 opens while
        // 0.39 closes.
        if (CurrentSlideProgress >= 0.4f)
        {
            Slide(true);
        }
        else
        {
            Slide(false);
        }
    }

    /// <summary>
    /// Feeds tween values back with updateState true, so a tween reaching 0 or 1 finishes the
    /// slide.
    /// </summary>
    private void OnValueChanged(float currentValue)
    {
        UpdateSlide(currentValue, true);
    }

    /// <summary>
    /// Clamps to 0..1, places the transform by linear interpolation between the closed and open
    /// positions, and reports the change from the previous progress; moving from 0.3 to 0.5 reports
    /// 0.2. Only with updateState true does reaching an end set IsOpen, raise OnSlideFinish and
    /// stop the tween.
    /// </summary>
    public void UpdateSlide(float newSlideValue, bool updateState = true)
    {
        newSlideValue = Mathf.Clamp01(newSlideValue);

        float diff = newSlideValue - CurrentSlideProgress;

        transform.localPosition = Vector3.Lerp(_closedPos, _openPos, newSlideValue);

        CurrentSlideProgress = newSlideValue;

        if (OnUpdateSlide != null)
        {
            OnUpdateSlide(diff);
        }

        if (updateState)
        {
            if (newSlideValue <= 0)
            {
                IsOpen = false;

                if (OnSlideFinish != null)
                {
                    OnSlideFinish(false);
                }

                _valueToTween.Stop();
            }
            else if (newSlideValue >= 1)
            {
                IsOpen = true;

                if (OnSlideFinish != null)
                {
                    OnSlideFinish(true);
                }

                _valueToTween.Stop();
            }
        }
    }

    /// <summary>
    /// Tweens from the current progress to 0 or 1 over the full SlideTime, whatever the remaining
    /// distance. IsOpen is set at once, before the tween ends, so a tap during the motion toggles
    /// away from the new target.
    /// </summary>
    public void Slide(bool isOpen)
    {
        if (!isOpen)
        {
            _valueToTween.Play(CurrentSlideProgress, 0, SlideTime, EaseType);
        }
        else
        {
            _valueToTween.Play(CurrentSlideProgress, 1, SlideTime, EaseType);
        }

        IsOpen = isOpen;
    }

    public void Slide()
    {
        Slide(!IsOpen);
    }

    public void SlideOpen()
    {
        Slide(true);
    }

    /// <summary>
    /// Waits SlideTime, the duration the tween was given, so the yield ends around when the slide
    /// does.
    /// </summary>
    public IEnumerator WaitSlideClose()
    {
        Slide(false);
        yield return new WaitForSeconds(SlideTime);
    }

    public IEnumerator WaitSlideOpen()
    {
        Slide(true);
        yield return new WaitForSeconds(SlideTime);
    }
}
