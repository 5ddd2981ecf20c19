using System;
using UnityEngine;

/// <summary>
/// A legacy (tk2d-style) button: pressed on touch, and on release it raises Clicked and sends
/// MethodName to Target, the way the scene wires its handlers.
/// </summary>
public class UIButton : MonoBehaviour, ITouchable
{
    public GameObject Target;
    public string MethodName;
    /// <summary>When set, sent as MethodName's argument (a scene's string argument).</summary>
    public string MethodParameter;
    public bool IsEnabled = true;

    private Vector3 _normalScale = Vector3.one;
    private bool _isPressed;

    public event Action Clicked;

    public bool IsInitialized { get; private set; }

    /// <summary>Records the resting scale that a press shrinks from.</summary>
    public virtual void Initialize()
    {
        _normalScale = transform.localScale;
        IsInitialized = true;
    }

    public void OnTouch()
    {
        if (!IsEnabled)
        {
            return;
        }

        if (!IsInitialized)
        {
            Initialize();
        }

        _isPressed = true;
        transform.localScale = _normalScale * 0.9f;
    }

    public void OnRelease()
    {
        if (!_isPressed)
        {
            return;
        }

        _isPressed = false;
        transform.localScale = _normalScale;
        Debug.Log("Button pressed: " + name);
        if (Clicked != null)
        {
            Clicked();
        }

        if (Target != null && !string.IsNullOrEmpty(MethodName))
        {
            Target.SendMessage(MethodName, string.IsNullOrEmpty(MethodParameter) ? null : MethodParameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
