/*
 * Raises PressClose when a touch is released; touch start does nothing.
 */
using System;
using UnityEngine;

public class PirateShopCloseButton : MonoBehaviour, ITouchable
{
    public event Action PressClose;

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        if (PressClose != null)
        {
            PressClose();
        }
    }
}
