using System;
using UnityEngine;

/// <summary>
/// One of the three numbered raid buttons over the raid islands; releasing it picks that island.
/// </summary>
public class StealButton : MonoBehaviour
{
    public byte IslandIndex;

    private bool _isPressed;
    private bool _wasChosen;

    public event Action<byte> OnButtonPressed;

    public void OnTouch()
    {
        _isPressed = true;
    }

    public void OnRelease()
    {
        if (!_isPressed || _wasChosen)
        {
            return;
        }
        _isPressed = false;
        _wasChosen = true;
        Debugger.Log("Raid: island " + (IslandIndex + 1) + " chosen");
        if (OnButtonPressed != null)
        {
            OnButtonPressed(IslandIndex);
        }
    }

    /// <summary>
    /// Pops the button in when it appears.
    /// </summary>
    public void Bump()
    {
        transform.localScale = Vector3.one;
    }

    public void Shrink()
    {
        transform.localScale = Vector3.zero;
    }

    public void Reset()
    {
        _isPressed = false;
        _wasChosen = false;
        transform.localScale = Vector3.one;
    }
}
