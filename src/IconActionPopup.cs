/*
 * Action popup that turns on one of three icon objects. SetIcon only activates objects and never
 * turns any off, so an icon turned on by an earlier call stays visible.
 */
using System;
using UnityEngine;

public class IconActionPopup : AbstractActionPopup
{
    [SerializeField]
    private GameObject _skullIcon;

    [SerializeField]
    private GameObject _cannonIcon;

    [SerializeField]
    private GameObject _shieldIcon;

    public enum ActionPopupIconType
    {
        Cannon,
        Skull,
        Shiled
    }

    public void SetIcon(ActionPopupIconType iconType)
    {
        switch (iconType)
        {
            case ActionPopupIconType.Cannon:
                _cannonIcon.SetActive(true);
                break;
            case ActionPopupIconType.Skull:
                _skullIcon.SetActive(true);
                break;
            case ActionPopupIconType.Shiled:
                _shieldIcon.SetActive(true);
                break;
            default:
                // Any value outside the three enum members throws ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException("iconType", iconType, null);
        }
    }
}
