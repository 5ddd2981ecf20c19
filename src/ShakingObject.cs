/*
 * Wobbles the object about its z axis in three chained tweens: out to a positive angle, over to a
 * negative one, then back to zero. Each step sets the next as the tween's completion callback, and
 * OnValueChanged writes every tweened value to the local z rotation. With RandomAngles, the angles
 * and durations are drawn at random; otherwise fixed values are used.
 */
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
public class ShakingObject : MonoBehaviour
{
    public bool RandomAngles;
    Transform _transform;
    float _angle;
    float _tweenTime;
    ValueToTween _valueToTween;
    Vector3 _currentRotation;

    void Start()
    {
        if (!GameManager.Instance.IsInit)
            return;

        _transform = transform;
        // Cached so x and y are kept while only z changes.
        _currentRotation = _transform.localEulerAngles;
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;
    }

    public void Shake()
    {
        ShakeLeft();        
    }

    void ShakeLeft()
    {
        // Random.Range with ints excludes the maximum, giving 5 to 19 degrees; float ranges
        // include both ends.
        _angle = RandomAngles ? Random.Range(5, 20) : 5;
        _tweenTime = RandomAngles ? Random.Range(0.05f, 0.2f) : 0.05f;
        _valueToTween.OnTweenComplete = ShakeRight;
        // Each tween starts from the current z, so a shake started mid-wobble continues from where
        // the object is.
        _valueToTween.Play(_currentRotation.z, _angle, _tweenTime, Easing.EaseType.InOutSin);
    }

    void ShakeRight()
    {
        _angle = RandomAngles ? Random.Range(-5, -20) : -5;
        _tweenTime = RandomAngles ? Random.Range(0.1f, 0.25f) : 0.1f;
        _valueToTween.OnTweenComplete = ResetRotation;
        _valueToTween.Play(_currentRotation.z, _angle, _tweenTime, Easing.EaseType.InOutSin);
    }

    void ResetRotation()
    {
        _tweenTime = RandomAngles ? Random.Range(0.35f, 0.5f) : 0.35f;
        // No callback is set, so the chain ends once the rotation is back at 0.
        _valueToTween.OnTweenComplete = null;
        _valueToTween.Play(_currentRotation.z, 0, _tweenTime, Easing.EaseType.InOutCubic);
    }

    void OnValueChanged(float currentValue)
    {
        _currentRotation.z = currentValue;
        _transform.localEulerAngles = _currentRotation;
    }
}
