/*
 * One pirate slot in the shop. Setting ButtonState applies visuals and the collider: Available is
 * white with rate and collider on; Unavailable uses DisabledColor, still shows the rate and turns
 * the collider off; Purchased is white, hides the rate, shows the check mark and turns the
 * collider off. OnPressed raises PressedPirateButton for PirateShop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PirateShopItem : MonoBehaviour
{
    public event Action PressedPirateButton;
    public List<tk2dSprite> PirateSprites = new List<tk2dSprite>();
    public exSpriteFont RateText;
    public GameObject TimeText;
    public GameObject VMark;
    public Color DisabledColor;
    private bool _isInit;
    private ButtonStates _buttonState;

    public enum ButtonStates
    {
        Available,
        Unavailable,
        Purchased
    }

    public ButtonStates ButtonState
    {
        get { return _buttonState; }
        set
        {
            _buttonState = value;
            switch (value)
            {
                case ButtonStates.Available:
                    SetItemVisuals(Color.white, true, false);
                    // Needs a Collider on this object; only the Available state leaves it enabled.
                    GetComponent<Collider>().enabled = true;
                    break;
                case ButtonStates.Unavailable:
                    SetItemVisuals(DisabledColor, true, false);
                    GetComponent<Collider>().enabled = false;
                    break;
                case ButtonStates.Purchased:
                    SetItemVisuals(Color.white, false, true);
                    GetComponent<Collider>().enabled = false;
                    break;
            }
        }
    }

    private void SetItemVisuals(Color color, bool showRate, bool showVmark)
    {
        SetIconColor(color);
        // The time text follows the rate text's visibility.
        RateText.gameObject.SetActive(showRate);
        TimeText.gameObject.SetActive(showRate);
        VMark.SetActive(showVmark);
    }

    private void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        _isInit = true;
    }

    void Start()
    {
        Initialize();
    }

    void SetIconColor(Color color)
    {
        foreach (var j in PirateSprites)
        {
            j.color = color;
        }
    }

    void OnPressed()
    {
        if (PressedPirateButton != null)
        {
            PressedPirateButton();
        }
    }
}
