/*
 * Action popup with a secondary message. Text direction follows the current localization's
 * right-to-left setting.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FinishedIslandActionPopup : AbstractActionPopup
{
    [SerializeField]
    private TextMeshProUGUI _smallMessageText;

    public void SetSecondaryText(string msg)
    {
        _smallMessageText.isRightToLeftText = LocalizationManager.IsRight2Left;
        _smallMessageText.text = msg;
    }
}
