using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The side menu's free chest video button: its label and art (from the server's language data),
/// and a badge while a video can be watched.
/// </summary>
public class MenuFreeChestVideoButtonView : View
{
    [SerializeField]
    private GameObject _buttonContainer;
    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private Sprite _defaultButtonImage;
    [SerializeField]
    private Text _buttonText;
    [SerializeField]
    private GameObject _notificationIcon;

    public event System.Action ButtonClicked;

    /// <summary>
    /// Wired to the button's click.
    /// </summary>
    public void ButtonClickedHandler()
    {
        ButtonClicked.SafeInvoke();
    }

    public void SetButtonActiveState(bool isActive)
    {
        var container = _buttonContainer != null ? _buttonContainer : gameObject;
        container.SetActive(isActive);
    }

    public void SetButtonImage(Sprite sprite)
    {
        if (_buttonImage != null)
        {
            _buttonImage.sprite = sprite;
        }
    }

    public void SetDefaultButtonImage()
    {
        SetButtonImage(_defaultButtonImage);
    }

    /// <summary>
    /// An empty text falls back to the default label.
    /// </summary>
    public void SetButtonText(string text)
    {
        if (text.IsNullOrEmpty())
        {
            SetButtonDefaultText();
            return;
        }
        SetText(text);
    }

    public void SetButtonDefaultText()
    {
        SetText(PirateKingStrings.Buttons.FreeVideoButton);
    }

    private void SetText(string text)
    {
        if (_buttonText != null)
        {
            _buttonText.text = text;
        }
    }

    public void ShowNotificationIcon()
    {
        SetNotificationIcon(true);
    }

    public void HideNotificationIcon()
    {
        SetNotificationIcon(false);
    }

    private void SetNotificationIcon(bool isShown)
    {
        if (_notificationIcon != null)
        {
            _notificationIcon.SetActive(isShown);
        }
        Debugger.Log(isShown ? "Free chest video: a video is ready to watch" : "Free chest video: no video to watch");
    }
}
