/*
 * Drives a free-video nav button. ShowButton and HideButton fire Animator triggers and track
 * IsVisable, the Set methods change the sprite, caption and interactable state, and
 * ButtonClickedHandler forwards a click to ButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using MideRel.Extensions;

public class NavFreeChestVideoButtonView : View
{
    private const string SHOW_TRIGGER = "Show";
    private const string HIDE_TRIGGER = "Hide";
    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private Sprite _defaultButtonImage;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private TMPro.TextMeshProUGUI _buttonText;
    [SerializeField]
    private UnityEngine.UI.Button _button;

	public bool IsVisable { get; private set; }

    public event System.Action ButtonClicked;

    public void ShowButton()
    {
        // Returns early only when IsVisable is already true and the image is active and enabled;
        // if the image was deactivated while the flag stayed true, the Show trigger fires again.
        if (IsVisable && _buttonImage.IsActive())
        {
            return;
        }
        IsVisable = true;
        _animator.SetTrigger(SHOW_TRIGGER);
    }

    public void HideButton()
    {
        // Skips only when the image is inactive and the flag is false, so if either is still on,
        // the Hide trigger fires.
        if (!_buttonImage.IsActive() && !IsVisable)
        {
            return;
        }          
        _animator.SetTrigger(HIDE_TRIGGER);
        IsVisable = false;
    }

    public void SetButtonImage(Sprite sprite)
    {
        _buttonImage.sprite = sprite;
    }

    public void SetDefaultButtonImage()
    {
        SetButtonImage(_defaultButtonImage);
    }

    public void ButtonClickedHandler()
    {
		ButtonClicked.SafeInvoke();
    }

    public void SetInteractable(bool isInteractable)
    {
        _button.interactable = isInteractable;
    }

    public void SetButtonText(string text)
    {
        // Null or empty text falls back to the default caption, which comes back through this same
        // method.
        if(text.IsNullOrEmpty())
        {
            SetButtonDefaultText();
            return;
        }
        _buttonText.text = text;
    }

    public void SetButtonDefaultText()
    {
        SetButtonText(PirateKingStrings.Buttons.FreeVideoButton);
    }
}
