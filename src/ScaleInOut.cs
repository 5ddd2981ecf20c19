using UnityEngine;

/// <summary>
/// Shows or hides its object by tweening the scale between its original scale and zero.
/// </summary>
public class ScaleInOut : MonoBehaviour
{
    public float Duration = 0.2f;
    public Easing.EaseType EaseType = Easing.EaseType.EaseOutBack;

    private bool _isDisplayed = true;
    private bool _hasOriginalScale;
    private Vector3 _originalScale;

    public bool IsDisplayed
    {
        get { return _isDisplayed; }
        set
        {
            if (!_hasOriginalScale)
            {
                _originalScale = transform.localScale;
                if (_originalScale == Vector3.zero)
                {
                    // Starting hidden: show at unit scale.
                    _originalScale = Vector3.one;
                }
                _hasOriginalScale = true;
            }
            _isDisplayed = value;
            var tween = GetComponent<ScaleTween>();
            if (tween == null)
            {
                tween = gameObject.AddComponent<ScaleTween>();
            }
            tween.Play(value ? _originalScale : Vector3.zero, Duration, EaseType);
        }
    }
}
