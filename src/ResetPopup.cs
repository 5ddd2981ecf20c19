/*
 * Fading popup that limits modal input to its close and yes buttons; OnDestroy only calls the
 * base.
 */
using UnityEngine;

public class ResetPopup : FadingPopup
{
    public UIButton YesButton;

    protected override void SetModals()
    {
        MideRel.JellyServiceLocator.InputManager.SetModal(new GameObject[] { CloseButton.gameObject, YesButton.gameObject });
    }

    #region Clear

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion
}
