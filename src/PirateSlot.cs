/*
 * Switches a tk2d sprite between the enabled and disabled pirate icon names.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class PirateSlot : MonoBehaviour
{
    private const string SPRITE_ENABLED_SPRITE = "PirateIcon";
    private const string SPRITE_DISABLED_SPRITE = "PirateIcon_Off";
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            // Calls Initialize so the property can be set before Awake has cached the sprite.
            Initialize();
            _isEnabled = value;
            _sprite.SetSprite(value ? SPRITE_ENABLED_SPRITE : SPRITE_DISABLED_SPRITE);
        }
    }

    private tk2dSprite _sprite;
    private bool _isInit;
    private bool _isEnabled;

    void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        _isInit = true;
        _sprite = GetComponent<tk2dSprite>();
    }
}
