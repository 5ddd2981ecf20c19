/*
 * Drives one reel of a slot machine through four states, advanced from Update. StartSpinning
 * rotates the reel and switches to a scrolling blurred overlay 0.1 s later. StopSpinning hides the
 * overlay and sets the target icon. On the next frame the reel jumps half a slot past a matching
 * angle, and an elastic tween eases it back to rest. Start must run first: it builds the
 * icon-to-angle table and hooks the tween callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotMachineWheel : MonoBehaviour
{
    public Transform Wheel;
    public Renderer BlurredWheel;
    private WheelIconType _result;
    public List<WheelIconType> Icons;

    public enum WheelStateType
    {
        Spinning,
        Blurred,
        Stopping,
        Stopped
    }
    public WheelStateType WheelState { get; private set; }

    private ValueToTween _wheelValueTween;

    private Vector2 _blurMaterialOffset;
    private Vector3 _wheelRotation;
    private float _slotRotationDelta;
    private float _bounceRotationAddition;
    private int _currentIconIndex;
    private float _finalRotationValue;
    private float _extraRotation;
    /// <summary>
    /// One icon can appear in several slots, so it maps to a list of angles.
    /// </summary>
    private Dictionary<WheelIconType, List<float>> _iconRotations;

    // Use this for initialization
    private void Start()
    {
        _iconRotations = new Dictionary<WheelIconType, List<float>>();
        // For example, 8 icons give 45° per slot, the icon at index 3 sits at 135°, and the bounce
        // overshoot is 22.5°.
        var anglePerIcon = 360f/Icons.Count;
        for (var i = 0; i < Icons.Count; i++)
        {
            if (!_iconRotations.ContainsKey(Icons[i]))
            {
                _iconRotations[Icons[i]] = new List<float>();
            }
            _iconRotations[Icons[i]].Add(anglePerIcon*i);
        }
        WheelState = WheelStateType.Stopped;
        _wheelValueTween = Wheel.GetComponent<ValueToTween>();
        _wheelValueTween.OnValueChanged += OnRotationChanged;
        _slotRotationDelta = 360f/Icons.Count;
        _bounceRotationAddition = _slotRotationDelta/2;

        _blurMaterialOffset = BlurredWheel.material.GetTextureOffset("_MainTex");
        _wheelRotation = Wheel.localEulerAngles;
        BlurredWheel.gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
        switch (WheelState)
        {
            case WheelStateType.Stopped:
                return;
            case WheelStateType.Spinning:
                Spin();
                break;
            case WheelStateType.Blurred:
                // In the blurred state only the overlay texture scrolls; the reel transform stays
                // at its last angle.
                SpinBlurredWheel();
                break;
            case WheelStateType.Stopping:
                FinishSpin();
                break;
        }
    }

    private void EnableBlur()
    {
        BlurredWheel.gameObject.SetActive(true);
        WheelState = WheelStateType.Blurred;
    }

    public void StartSpinning()
    {
        WheelState = WheelStateType.Spinning;

        Invoke("EnableBlur", 0.1f);
    }

    public void StopSpinning(WheelIconType wheelIcon)
    {
        BlurredWheel.gameObject.SetActive(false);
        _result = wheelIcon;
        WheelState = WheelStateType.Stopping;
    }

    private void Spin()
    {
        _wheelRotation.x += SlotMachine.Instance.SpinSpeed*Time.deltaTime;
        if (_wheelRotation.x >= 360f)
        {
            // The angle wraps to 0 rather than subtracting 360, so any overshoot past 360 is
            // dropped.
            _wheelRotation.x = 0;
        }
        Wheel.localEulerAngles = _wheelRotation;
    }

    private void SpinBlurredWheel()
    {
        _blurMaterialOffset.y += 0.01f*SlotMachine.Instance.BlurSpeed*Time.deltaTime;
        if (_blurMaterialOffset.y >= 1f)
        {
            _blurMaterialOffset.y = 0;
        }
        BlurredWheel.material.SetTextureOffset("_MainTex", _blurMaterialOffset);
    }

    private void FinishSpin()
    {
        // Add half a slot so the wheel can bounce back to the resting position
        var resultList = _iconRotations[_result];
        _finalRotationValue = resultList[UnityEngine.Random.Range(0, resultList.Count)];

        _wheelRotation.x = _finalRotationValue + _bounceRotationAddition;

        Wheel.localEulerAngles = _wheelRotation;

        Bounce();
    }

    private void Bounce()
    {
        // Tween back from the extra half slot to the resting position
        _wheelValueTween.Play(_wheelRotation.x, _finalRotationValue, 0.2f, Easing.EaseType.EaseOutElastic);

        // State becomes Stopped right away, so Update stops calling into the reel. The tween keeps
        // moving it through OnRotationChanged.
        WheelState = WheelStateType.Stopped;
    }

    private void OnRotationChanged(float currentValue)
    {
        _wheelRotation.x = currentValue;
        Wheel.localEulerAngles = _wheelRotation;
    }
}
