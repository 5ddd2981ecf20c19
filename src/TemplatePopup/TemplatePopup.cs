/*
 * Builds popup configurations keyed by element name and applies them to a TemplatePopupTemplate.
 * The static presets fill a TemplatePopupConfig for particular screens with texts, click callbacks
 * and click-to-close marks. ApplyToPopup walks each element the popup returns and applies whatever
 * entries match its ElementName. It then runs the optional onApply hook, which RetryConnection
 * uses to hide the timeout overlay or count it down. Entries whose name matches no element have no
 * effect, and elements without entries are left as they are.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public static class TemplateConfigPresets
{
    /// <summary>
    /// Each channel is scaled by 256, truncated, capped at 255, and written as two lowercase hex
    /// digits. For example, 1.0 gives 256, capped to ff, and 0.5 gives 128, which is 80, so (1,
    /// 0.5, 0) becomes "#ff8000". Alpha is dropped.
    /// </summary>
    private static string ColorToHexStr(Color c)
    {
        return string.Format("#{0:x2}{1:x2}{2:x2}", Mathf.Min((int)(256f * c.r), 255), Mathf.Min((int)(256f * c.g), 255), Mathf.Min((int)(256f * c.b), 255));
    }

    /// <summary>
    /// The title is set only when a saved user name exists; otherwise the element keeps its own
    /// text. The name is wrapped in a rich-text color tag before it goes into the format.
    /// </summary>
    public static TemplatePopup.TemplatePopupConfig LoginControls(Action playButtonAction, Action loginButtonAction, Color playerNameColor)
    {
        var name = SaveManager.RegularUserName;
        var popupConfig = new TemplatePopup.TemplatePopupConfig();
        if (!string.IsNullOrEmpty(name))
        {
            var playerName = $"<color={ColorToHexStr(playerNameColor)}>{name}</color>";
            var playText = string.Format(PirateKingStrings.Formats.ContinueAsFormat, playerName);
            popupConfig.SetText("PlayContainerTitle", playText);
        }
        popupConfig.SetOnClick("PlayButton", playButtonAction);
        popupConfig.SetOnClick("LoginButton", loginButtonAction);

        // Both buttons also close the popup. ApplyToElement queues Close before the button's
        // callback, so on a click Close runs first.
        popupConfig.SetClickToClose("LoginButton");
        popupConfig.SetClickToClose("PlayButton");

        return popupConfig;
    }

    

    public static TemplatePopup.TemplatePopupConfig GetUpdateClient()
    {
        var popupConfig = new TemplatePopup.TemplatePopupConfig();
        // OkButton is not marked click-to-close here, so clicking it opens the store and leaves
        // the popup open.
        popupConfig.SetOnClick("OkButton", ExternalLinkManager.OpenAppInStore);
        return popupConfig;
    }


    public static TemplatePopup.TemplatePopupConfig GameSaveConflict(Action okButtonAction, Action cancelButtonAction)
    {
        var popupConfig = new TemplatePopup.TemplatePopupConfig();
        popupConfig.SetText("Line1Text", string.Format(PirateKingStrings.SimpleTextPopup.GameConflictNameTemplate, SaveManager.HighestLoginUserName));
        // "N0" adds group separators and no decimals under the current culture, e.g. 12345 becomes
        // 12,345 in English.
        popupConfig.SetText("Line2Text", string.Format(PirateKingStrings.SimpleTextPopup.GameConflictStarsTemplate, SaveManager.HighestLoginRank.ToString("N0")));
        popupConfig.SetOnClick("OkButton", okButtonAction);
        popupConfig.SetOnClick("CancelButton", cancelButtonAction);

        popupConfig.SetClickToClose("OkButton");
        popupConfig.SetClickToClose("CancelButton");

        return popupConfig;
    }



    public static TemplatePopup.TemplatePopupConfig UpdateClient(GameMidLoad gameMidLoad)
    {
        var popupConfig = new TemplatePopup.TemplatePopupConfig();
        popupConfig.SetOnClick("OkButton", gameMidLoad.UpdateClientClicked);
        popupConfig.SetClickToClose("OkButton");
        return popupConfig;
    }

    public static TemplatePopup.TemplatePopupConfig GameCenterError(GameMidLoad gameMidLoad)
    {
        var popupConfig = new TemplatePopup.TemplatePopupConfig();
        popupConfig.SetOnClick("ReadMoreButton", gameMidLoad.ReadMorePressed);
        popupConfig.SetOnClick("CancelButton", gameMidLoad.CanceledGameCenter);

        popupConfig.SetClickToClose("ReadMoreButton");
        popupConfig.SetClickToClose("CancelButton");
        return popupConfig;
    }

    /// <summary>
    /// CancelButton gets its callback and close behavior only when hasCancelButton is true.
    /// Otherwise cancelButtonAction is not used.
    /// </summary>
    public static TemplatePopup.TemplatePopupConfig FBConnectError(Action connectButtonAction, Action cancelButtonAction, bool hasCancelButton)
    {
        var popupConfig = new TemplatePopup.TemplatePopupConfig();
        popupConfig.SetOnClick("ConnectButton", connectButtonAction);
        popupConfig.SetClickToClose("ConnectButton");

        if (hasCancelButton)
        {
            popupConfig.SetOnClick("CancelButton", cancelButtonAction);
            popupConfig.SetClickToClose("CancelButton");
        }

        return popupConfig;
    }

    /// <summary>
    /// The hook runs when the config is applied. A timeout of 0 hides the overlay at once. Any
    /// other value starts the countdown on the preloader; a negative value skips the loop and hides
    /// the overlay immediately.
    /// </summary>
    public static TemplatePopup.TemplatePopupConfig RetryConnection(Preloader preloader, int secondsTimeout = 0)
    {
        Action<TemplatePopupTemplate> onApply = (popup) =>
        {
            if (secondsTimeout == 0)
            {
                popup.GetElement("TimeoutOverlay").SetVisible(false);
            }
            else
            {
                preloader.StartCoroutine(TimeoutCountdownCoro(popup, "TimeoutText", "TimeoutOverlay", secondsTimeout));
            }
        };

        var popupConfig = new TemplatePopup.TemplatePopupConfig(onApply);
        popupConfig.SetOnClick("OkButton", preloader.TryReconnectingToServer);
        popupConfig.SetClickToClose("OkButton");
        return popupConfig;
    }
    /// <summary>
    /// Remaining time is recomputed from the start time each frame instead of being decremented, so
    /// frame timing does not add up errors. It shows as mm:ss, e.g. 90 gives "01:30". Hours are not
    /// shown, so 3661 gives "01:01". The overlay is hidden once time runs out.
    /// </summary>
    private static IEnumerator TimeoutCountdownCoro(TemplatePopupTemplate popup, string timeoutTextElementName, string timeoutOverlayElementName, int secondsTimeout)
    {
        var startTime = Time.time;
        var remainingTime = (float)secondsTimeout;

        while (remainingTime > 0)
        {
            var remainingTimespan = TimeSpan.FromSeconds(remainingTime);
            var formattedTime = $"{remainingTimespan.Minutes:D2}:{remainingTimespan.Seconds:D2}";
            popup.GetElement(timeoutTextElementName).SetText(formattedTime);

            remainingTime = secondsTimeout - (Time.time - startTime);

            yield return new WaitForEndOfFrame();
        }
        popup.GetElement(timeoutOverlayElementName).SetVisible(false);
    }

	
}



namespace TemplatePopup
{
    public class TemplatePopupConfig {

        /// <summary>
        /// All entries are keyed by element name. The setters overwrite, so the last value set for
        /// a name wins, and click-to-close is a set, so repeats add nothing.
        /// </summary>
        private readonly Dictionary<string, Sprite> _spriteByElementId; 
        private readonly Dictionary<string, Color> _spriteColorByElementId;
        private readonly Dictionary<string, string> _textByElementId;
        private readonly Dictionary<string, Action> _callbackByElementId;
        private readonly Dictionary<string, bool> _visibilityByElementId;
        private readonly HashSet<string> _clickToClose;
        private readonly Action<TemplatePopupTemplate> _onApply;

        public TemplatePopupConfig() 
        { 
            _spriteByElementId = new Dictionary<string, Sprite>();
            _textByElementId = new Dictionary<string, string>();
            _spriteColorByElementId = new Dictionary<string, Color>();
            _callbackByElementId = new Dictionary<string, Action>();
            _visibilityByElementId = new Dictionary<string, bool>();
            _clickToClose = new HashSet<string>();
        }

        /// <summary>
        /// The hook runs after every element has been configured, so it can override those
        /// settings.
        /// </summary>
        public TemplatePopupConfig(Action<TemplatePopupTemplate> onApply)  : this()
        {
            _onApply = onApply;
        }

        public void SetText(string elementName, string text)
        {
            _textByElementId[elementName] = text;
        }

        public void SetSprite(string elementName, Sprite sprite)
        {
            _spriteByElementId[elementName] = sprite;
        }

        public void SetColor(string elementName, Color color)
        {
            _spriteColorByElementId[elementName] = color;
        }

        public void SetOnClick(string elementName, Action onClick)
        {
            _callbackByElementId[elementName] = onClick;
        }

        [Obsolete]
        public void SetOnClickSendMessage(string elementName, GameObject receiver, string functionName)
        {
            // Wraps a SendMessage call in a closure so it can sit with plain Action callbacks.
            _callbackByElementId[elementName] = () => receiver.SendMessage(functionName);
        }

        [Obsolete]
        public void SetOnClickSendMessage(string elementName, GameObject receiver, string functionName, string data)
        {
            _callbackByElementId[elementName] = () => receiver.SendMessage(functionName, data);
        }
        
        public void SetClickToClose(string elementName)
        {
            _clickToClose.Add(elementName);
        }

        public void SetVisible(string elementName, bool value)
        {
            _visibilityByElementId[elementName] = value;
        }

        /// <summary>
        /// For each element, Close is queued before the config callback, then text, sprite, color
        /// and visibility are applied. Visibility uses SetActive directly.
        /// </summary>
        private void ApplyToElement(TemplatePopupTemplate popup, TemplatePopupElement e)
        {
            if (_clickToClose.Contains(e.ElementName))
            {
                e.AddOnClick(popup.Close);
            }

            if (_callbackByElementId.ContainsKey(e.ElementName))
            {
                e.AddOnClick(_callbackByElementId[e.ElementName]);
            }

            if (_textByElementId.ContainsKey(e.ElementName))
            {
                e.SetText(_textByElementId[e.ElementName]);
            }

            if (_spriteByElementId.ContainsKey(e.ElementName))
            {
                e.SetSprite(_spriteByElementId[e.ElementName]);
            }

            if (_spriteColorByElementId.ContainsKey(e.ElementName))
            {
                e.SetColor(_spriteColorByElementId[e.ElementName]);
            }

            if (_visibilityByElementId.ContainsKey(e.ElementName))
            {
                e.gameObject.SetActive(_visibilityByElementId[e.ElementName]);
            }
        }

        /// <summary>
        /// Elements are configured first, then the hook runs. RetryConnection relies on this order
        /// to hide or count down its overlay.
        /// </summary>
        public void ApplyToPopup(TemplatePopupTemplate popup)
        {
            foreach (var e in popup.GetElements())
            {
                ApplyToElement(popup, e);
            }

            if (_onApply != null)
            {
                _onApply(popup);
            }
        }
    }
}
